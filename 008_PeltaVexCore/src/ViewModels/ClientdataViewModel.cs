using Prinonor.MvvmCross.Plugins.Localisation;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.ViewModels;
using Newtonsoft.Json;
using PeltaVex.Core.Services;
using PeltaVex.Core.ViewModels.Fragments;
using PeltaVex.Core.ViewModels.Parameters;

namespace PeltaVex.Core.ViewModels
{
    public class ClientdataViewModel : BaseViewModel<ClientdataViewmodelParameter>
    {
        private int _key;

        public ClientdataViewModel(IProvideDataService provideDataService, ITallevioCrashlyticsService tallevioCrashlyticsService)
            : base(provideDataService, tallevioCrashlyticsService)
        {
        }

        public int Key
        {
            get
            {
                return _key;
            }
            set
            {
                _key = value;
                RaisePropertyChanged(() => Key);
            }
        }

        public override void Prepare(ClientdataViewmodelParameter parameter)
        {
            base.Prepare(parameter);

            // With no parameter, the current client and key stay unchanged.
            if (parameter != null)
            {
                // Load the client before setting Key, so anything notified about Key already sees
                // the new client.
                this.TryUpdateCurrentClient(parameter.Id);
                this.Key = parameter.Key;
            }
        }

        private void TryUpdateCurrentClient(int clientId)
        {
            // If the injected service is missing, resolve it from the MvvmCross container and keep
            // it for later loads.
            if (this.ProvideDataServiceInstance == null)
            {
                this.ProvideDataServiceInstance = Mvx.IoCProvider.Resolve<IProvideDataService>();
            }

            this.CurrentClient = this.ProvideDataServiceInstance.GetClientById(clientId);
        }

        /// <summary>
        /// Maps a tab index to a page: 0 overview, 1 care documentation, 2 additional services, 3
        /// basic details.
        /// </summary>
        public void ShowFragment(int id)
        {
            switch (id)
            {
                case 0:
                    this.NavigationService.Navigate<ClientdataOverviewViewModel>();
                    break;
                case 1:
                    this.NavigationService.Navigate<ClientdataCareDocumentationViewModel>();
                    break;
                case 2:
                    this.NavigationService.Navigate<ClientdataAdditionalServiceViewModel>();
                    break;
                case 3:
                    this.NavigationService.Navigate<ClientdataCoreDataViewModel>();
                    break;
                // Any other id navigates nowhere.
                default:
                    break;
            }
        }
    }
}
