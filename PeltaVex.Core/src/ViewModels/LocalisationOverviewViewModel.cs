/*
 * Holds a client name given as the navigation parameter and exposes it through ClientName, which
 * notifies the bound view.
 */
using MvvmCross.Navigation;
using PeltaVex.Core.Messages;
using PeltaVex.Core.Services;

namespace PeltaVex.Core.ViewModels
{   
    public class LocalisationOverviewViewModel : BaseViewModel<string>
	{
        private string _clientName;

        public LocalisationOverviewViewModel(
			IProvideDataService provideDataService,
			ITallevioCrashlyticsService tallevioCrashlyticsService)
			: base(provideDataService, tallevioCrashlyticsService)
		{
		}

		public override void Prepare(string parameter)
		{
			base.Prepare(parameter);

            // Stored unchanged, so a null or empty parameter becomes the displayed name.
            ClientName = parameter;
		}

        public string ClientName
        {
            get { return _clientName; }
            set
            {
                _clientName = value;
                RaisePropertyChanged(() => ClientName);
            }
        }
    }
}
