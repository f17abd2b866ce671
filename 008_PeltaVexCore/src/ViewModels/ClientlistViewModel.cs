using System.Collections.Generic;
using System.Windows.Input;
using PeltaVex.Core.Services;
using MvvmCross.Commands;
using PeltaVex.Core.Models;

namespace PeltaVex.Core.ViewModels
{
    /// <summary>
    /// Lists clients whose surname matches Filter and opens the chosen client's record.
    /// </summary>
    public class ClientlistViewModel : BaseViewModel
    {
        private List<Client> _clientList;
        private string _filter = "";


        public string Filter
        {
            get => _filter;
            set
            {
                // Every change to Filter requeries the data service at once, so each keystroke
                // reloads ClientList.
                _filter = value;
                RaisePropertyChanged(() => Filter);
                DoApplyFilter();
            }
        }

        public List<Client> ClientList
        {
            get => _clientList;
            set
            {
                _clientList = value;
                RaisePropertyChanged(() => ClientList);
            }
        }
        
        public ClientlistViewModel(IProvideDataService provideDataService, ITallevioCrashlyticsService tallevioCrashlyticsService) : base(provideDataService, tallevioCrashlyticsService)
        {
        }

        public override void Prepare()
        {
            base.Prepare();
            // Loads the list before any input; with the empty filter the data service decides what
            // is shown.
            DoApplyFilter();
        }

        //Click on ListItem and navigate to Patient-ViewModel
        public ICommand ShowClientFromClCommand
        {
            get
            {
                // A new command instance is built on every read of this property.
                return new MvxCommand<Client>(item =>
                {
                    // Only the patient id is passed; Key is left at its default.
                    NavigationService.Navigate<ClientdataViewModel, ClientdataViewmodelParameter>(
                        new ClientdataViewmodelParameter { Id = item.PatientId });
                });
            }
        }

        private void DoApplyFilter()
        {
            ClientList = ProvideDataServiceInstance.ClientMatchingLastnameList(Filter);
        }
    }
}
