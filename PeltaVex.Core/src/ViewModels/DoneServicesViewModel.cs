/*
 * Lists the services marked done, each paired with its child codes, and lets a long press undo
 * one. Each time the view appears, it reads the chosen date and rebuilds the whole list, swapping
 * it in at once. A confirmed long press has two outcomes. A planned service is written back to its
 * planning as not done. An added service is deleted together with its added child codes. Either
 * way, change messages are sent and the list is rebuilt.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using PeltaVex.Core.Helpers;
using PeltaVex.Core.Interfaces;
using PeltaVex.Core.Localization;
using PeltaVex.Core.Messages;
using PeltaVex.Core.Models;
using PeltaVex.Core.Models.DataBase;
using PeltaVex.Core.ViewModels.Base;
using PeltaVex.Infrastructure.Interfaces;
using PeltaVex.Infrastructure.Services;

namespace PeltaVex.Core.ViewModels;

    /// <summary>
    /// Shows the services done and not yet uploaded, each with its child codes.
    /// </summary>
    public partial class DoneServicesViewModel : BaseNavigationViewModel
    {
        #region Fields

        private readonly IDataManagerService _dataManagerService;
        private readonly IServiceDataProviderService _serviceDataProvider;
        private readonly IRaiServiceCodeDataProviderService _raiServiceCodeDataProvider;
        private readonly ISettingsService _settingsService;

        #endregion
        #region Properties

        [ObservableProperty]
        private string _date;

        [ObservableProperty]
        private ObservableCollection<DoneService> _servicesWithChildren = [];

        #endregion
        #region Constructor

        public DoneServicesViewModel(
            IDataManagerService dataManagerService,
            IServiceDataProviderService serviceDataProvider,
            IRaiServiceCodeDataProviderService raiServiceCodeDataProvider,
            ISettingsService settingsService,
            ITallevioDialogService dialogService,
            ITallevioNavigationService navigationService) : base(dialogService, navigationService)
        {
            _dataManagerService = dataManagerService;
            _serviceDataProvider = serviceDataProvider;
            _raiServiceCodeDataProvider = raiServiceCodeDataProvider;
            _settingsService = settingsService;
        }

        #endregion
        #region Methods

        /// <summary>
        /// Read on every appearance: services are ticked done on other pages.
        /// </summary>
        public override async Task ViewAppearing()
        {
            await base.ViewAppearing();

            // The chosen date is shown as two-digit day and month, then the four-digit year,
            // separated by dots.
            Date = (await _settingsService.GetChoosenDate()).ToString("dd.MM.yyyy");

            // Awaited so the date and the list are both set before appearing completes.
            await UpdateServiceDoneList();
        }
        
        private async Task UpdateServiceDoneList()
        {
            // Built apart and assigned once at the end, so the bound list never shows a
            // half-filled state.
            var servicesDoneWithChildrenList = new ObservableCollection<DoneService>();
            var servicesDoneList = await _serviceDataProvider.GetServicesDoneList();

            // The resource texts are read once and copied onto every service for the item
            // template.
            var countText = AppResources.dialog_counttext;
            var durationText = AppResources.dialog_timespan_duration;

            foreach (Service item in servicesDoneList)
            {
                item.CountText = countText;
                item.DurationText = durationText;
                var doneService = new DoneService { Service = item };
                servicesDoneWithChildrenList.Add(doneService);

                // Services without children skip the lookup, and their Children stays unset.
                if (item.HasChildren)
                {
                    // The children of a planned service refer to its planning (server) id, those
                    // of an added service to its row id.
                    doneService.Children = await _raiServiceCodeDataProvider.GetServicesDoneChildrenList(item.ServerId ?? item.Id, item.KkPos);
                }
            }

            // Replacing the collection raises one change notification for the view.
            ServicesWithChildren = servicesDoneWithChildrenList;
        }

        [RelayCommand]
        private async Task ItemLongTap(DoneService doneService)
        {
            var serviceDone = doneService.Service;
            var deletedService = await _serviceDataProvider.GetAddedServiceById(serviceDone.Id);

            // A null Name falls back to Firstname, but an empty Name does not.
            var name = serviceDone.Name ?? serviceDone.Firstname;
            // Only a confirmed dialog deletes; cancelling leaves everything as it was.
            if (await DialogService.DisplayConfirm(AppResources.dialog_deleteservice_title,
                    AppResources.dialog_deleteservice_message + "\n\n" + name + "\n",
                    AppResources.dialog_ok, AppResources.dialog_cancel))
            {
                await DeleteService(deletedService);
            }
        }

        private async Task DeleteService(AddedService service)
        {
            // Planned services are never deleted. The planning is rewritten with its stored times
            // and the done flag set to false.
            if (service.ServiceType == TallevioConstants.ServiceType.PlannedNormalTime || service.ServiceType == TallevioConstants.ServiceType.PlannedChangedTime)
            {
                // Only the hours and minutes parts are written. For example, 08:15 to 09:45 gives
                // "01:30".
                service.LoggingShownDuration = service.EndTime.Subtract(service.StartTime).ToString(@"hh\:mm");
                service.LoggingCalculatedDuration = service.EndTime.Subtract(service.StartTime).ToString(@"hh\:mm");                

                // A planning is found by its server id.
                await _dataManagerService.UpdatePlanningById(service.ServerId.Value, service.StartTime.Date, service.StartTime, service.EndTime, service.Comment, false, service.LoggingShownDuration, service.LoggingCalculatedDuration, service.ServiceType, service.Count);
            }
            else
            {
                // The row is deleted first; its Id stays in memory and is used next to find its
                // children.
                await _dataManagerService.DeleteAddedService(service);

                if (service.HasChildren)
                {
                    // Children of an added service hang on its row id, the same key
                    // UpdateServiceDoneList uses when ServerId is null.
                    var children = await _raiServiceCodeDataProvider.GetServicesDoneChildrenList(service.Id, service.KkPosNr);

                    foreach (var child in children)
                    {
                        var addedRaiService = await _raiServiceCodeDataProvider.GetAddedRaiServiceCodeById(child.Id);

                        // Children without an added row are skipped.
                        if (addedRaiService != null)
                        {
                            await _dataManagerService.DeleteAddedRaiServiceCode(addedRaiService);
                        }
                    }
                }
            }

            // Both messages are sent after either branch, so listeners for the plan and for the
            // added-service list refresh.
            TallevioMessagingService.Send(new OperationalPlanChangedMessage(this));
            TallevioMessagingService.Send(new AdditionalServicelistChangedMessage(this));
            // The list is re-read so it matches the stored data after the change.
            await UpdateServiceDoneList();
        }

        #endregion
    }
