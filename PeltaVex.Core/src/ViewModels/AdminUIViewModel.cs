/*
 * A view model whose commands each open another page through the navigation service inherited from
 * the base class. Each private method becomes a bindable command, and some pass a parameter object
 * that sets a view mode and fixed ids. The class holds no state of its own.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using PeltaVex.Core.Interfaces;
using PeltaVex.Core.ViewModels.Base;
using PeltaVex.Infrastructure.Enums;
using PeltaVex.Infrastructure.Interfaces;
using PeltaVex.Infrastructure.Models.Parameters;
using PeltaVex.Infrastructure.ViewModelParameters;
using System.Diagnostics.CodeAnalysis;

namespace PeltaVex.Core.ViewModels
{
    public partial class AdminUIViewModel : BaseNavigationViewModel
    {
        /// <summary>
        /// Both services go to the base class, which provides the NavigationService that every
        /// command below uses.
        /// </summary>
        public AdminUIViewModel(ITallevioDialogService tallevioDialogService, ITallevioNavigationService navigationService)
         : base(tallevioDialogService, navigationService)
        {
        }

        /// <summary>
        /// RelayCommand generates an async command property named ShowMainPageCommand that views
        /// can bind to.
        /// </summary>
        [RelayCommand]
        private async Task ShowMainPage() => await NavigationService.ShowMainPage();

        [RelayCommand]
        private async Task ShowClientsListPage() => await NavigationService.NavigateToAsync<ClientsListViewModel>();

        [RelayCommand]
        private async Task ShowBiographyPage() => await NavigationService.NavigateToAsync<CareDocumentation.BiographyViewModel, PatientViewModelParameter>(new() { PatientId = 81348 });

        [RelayCommand]
        private async Task ShowAddVitalValuesPage()
        {
            // Add mode sets only a patient id, while the details command below also sets a record
            // id.
            var parameter = new VitalValuesParameter()
            {
                Mode = CareDocumentsViewMode.Add,
                PatientId = 81355,
            };

            await NavigationService.NavigateToAsync<CareDocumentation.Management.VitalValuesViewModel, VitalValuesParameter>(parameter);
        }

        [RelayCommand]
        private async Task ShowDetailsVitalValuesPage()
        {
            // Details mode adds VirtalValuesId, so the same view model opens an existing entry
            // instead of a blank one.
            var parameter = new VitalValuesParameter()
            {
                Mode = CareDocumentsViewMode.Details,
                PatientId = 81355,
                VirtalValuesId = 128248,
            };

            await NavigationService.NavigateToAsync<CareDocumentation.Management.VitalValuesViewModel, VitalValuesParameter>(parameter);
        }

        [RelayCommand]
        private async Task ShowWoundDocumentationPage()
        {
            // Only Mode is set here, so no patient id is passed.
            var parameter = new Models.Parameters.WoundDocumentationParameter()
            {
                Mode = CareDocumentsViewMode.Add,
            };

            await NavigationService.NavigateToAsync<CareDocumentation.Management.WoundDocumentationViewModel, Models.Parameters.WoundDocumentationParameter>(parameter);
        }
    }
}
