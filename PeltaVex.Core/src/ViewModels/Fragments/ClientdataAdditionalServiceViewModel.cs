/*
 * Shows a client's additional services as one flat list in which each service's wrapper is
 * followed by wrappers for its child codes. UpdateList builds that list from
 * ProvideDataServiceInstance. It runs once at initialization and again whenever an
 * AdditionalServicelistChangedMessage arrives. Deleting goes through a dialog: DoDeleteService
 * loads the stored record and hands DeleteService to the dialog as its callback. That callback
 * removes the service and its child codes, then rebuilds the list. The two commands only navigate
 * to the add-services and lifestage pages.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using MvvmCross.Commands;
using MvvmCross.Plugin.Messenger;
using PeltaVex.Core.Converters;
using PeltaVex.Core.Messages;
using PeltaVex.Core.Models;
using PeltaVex.Core.Services;

namespace PeltaVex.Core.ViewModels.Fragments
{
	public class ClientdataAdditionalServiceViewModel : BaseViewModel
	{
		/// <summary>
		/// Static, so one subscription token is shared by every instance of this view model;
		/// Initialize passes it by ref to SubscribeSingle.
		/// </summary>
		private static MvxSubscriptionToken _mvxSubscription;
		private readonly IProcessDataService _processDataService;
		private readonly IDialogService _dialogService;
		private MvxCommand _openLifestage;
		private List<Service> _additionalServiceList;
		private List<ServiceWithChildrenWrap> _additionalServiceWithChildrenList;
		private MvxCommand _openAddAdditionalServicesCommand;

		public ICommand OpenLifestage
		{
			get
			{
				// The command is created on first read, and the same instance is returned on every
				// later read.
				_openLifestage = _openLifestage ?? new MvxCommand(DoOpenLifestage);
				return _openLifestage;
			}
		}

		public List<Service> AdditionalServiceList
		{
			get => _additionalServiceList;
			set
			{
				_additionalServiceList = value;
				RaisePropertyChanged(() => AdditionalServiceList);
			}
		}

		public List<ServiceWithChildrenWrap> AdditionalServiceWithChildrenList
		{
			get => _additionalServiceWithChildrenList;
			set
			{
				_additionalServiceWithChildrenList = value;
				RaisePropertyChanged(() => AdditionalServiceWithChildrenList);
			}
		}

		public ICommand OpenAddAdditionalServicesCommand
		{
			get
			{
				_openAddAdditionalServicesCommand = _openAddAdditionalServicesCommand ?? new MvxCommand(DoOpenAddAdditionalServices);
				return _openAddAdditionalServicesCommand;
			}
		}

		readonly ServiceWrapConverter _serviceConverter = new ServiceWrapConverter();
		readonly RaiServiceWrapConverter _raiServiceConverter = new RaiServiceWrapConverter();

		public ClientdataAdditionalServiceViewModel(IProcessDataService processDataService, IDialogService dialogService, IProvideDataService provideDataService, ITallevioCrashlyticsService tallevioCrashlyticsService)
			: base(provideDataService, tallevioCrashlyticsService)
		{
			_processDataService = processDataService;
			_dialogService = dialogService;
		}

		public override async Task Initialize()
		{
			await base.Initialize();

			this.SubscribeSingle<AdditionalServicelistChangedMessage>(message =>
			{
				UpdateList();
			}, ref _mvxSubscription);

			UpdateList();
		}

		private void UpdateList()
		{
			// Assigning the list raises its change notification; items added afterwards raise
			// none, so the list is filled before it is assigned.
			var serviceWithChildrenList = new List<ServiceWithChildrenWrap>();

			AdditionalServiceList = ProvideDataServiceInstance.GetAdditionalServiceListByClientId();

			// The labels are read once and assigned to every service in the loop.
			var startText = TextSource.GetText("dialog_timespan_start");
			var endText = TextSource.GetText("dialog_timespan_end");
			var hoursText = TextSource.GetText("dialog_timespan_count");

			foreach (var model in AdditionalServiceList)
			{
				model.StartText = startText;
				model.EndText = endText;
				model.CountText = hoursText;
				// The parent wrapper is added before its children, so child rows sit directly
				// below their service; a service with two children yields three consecutive
				// entries.
				serviceWithChildrenList.Add(_serviceConverter.ConvertToWrapperClass(model, this));
				if (model.HasChildren)
				{
					var children = ProvideDataServiceInstance.GetAdditionalServiceChildrenListByClientId(model.Id, model.KkPos);

					foreach (var child in children)
					{
						serviceWithChildrenList.Add(_raiServiceConverter.ConvertToWrapperClass(child, this));
					}
				}

			}

			AdditionalServiceWithChildrenList = serviceWithChildrenList;
		}
		private void DoOpenAddAdditionalServices()
		{
			NavigationService.Navigate<AddAdditionalServicesViewModel>();
		}

		/// <summary>
		/// The displayed item supplies only the Id and the Name; the record handed to the dialog is
		/// reloaded by that Id, and DeleteService runs only as the dialog's callback.
		/// </summary>
		public void DoDeleteService(ServiceWithChildren serviceWithChildren)
		{
			var service = (Service)serviceWithChildren;
			var serviceToDelete = ProvideDataServiceInstance.GetAddedServiceById(service.Id);

			var dialogOptions = new DialogOptions
			{
				Title = TextSource.GetText("dialog_deleteservice_title"),
				Message = TextSource.GetText("dialog_deleteservice_message") + "\n\n" + service.Name + "\n",
				OkText = TextSource.GetText("dialog_ok"),
				CancelText = TextSource.GetText("dialog_cancel")
			};

			_dialogService.ShowDeleteServiceDialog(dialogOptions, serviceToDelete, DeleteService);
		}

		private void DeleteService(AddedService service)
		{
			_processDataService.DeleteAddedService(service);

			if (service.HasChildren)
			{
				// Children are looked up by the parent's Id and KkPosNr, the same pair UpdateList
				// passes as Id and KkPos.
				var children = ProvideDataServiceInstance.GetAdditionalServiceChildrenListByClientId(service.Id, service.KkPosNr);

				foreach (var child in children)
				{
					var childToDelete = ProvideDataServiceInstance.GetAddedRaiServiceCodeById(child.Id);
					// A child with no stored added record is skipped rather than deleted.
					if (childToDelete != null)
					{
						_processDataService.DeleteAddedRaiServiceCode(childToDelete);
					}
				}
			}

			// Rebuilding here refreshes the shown list directly, without sending the change
			// message.
			UpdateList();
		}

		private void DoOpenLifestage()
		{
			NavigationService.Navigate<LifestageViewModel>();
		}
	}
}
