/*
 * Acts as a startup screen with no state of its own: it runs the shared base initialization, then
 * moves straight on to the login view model.
 */
using System.Threading.Tasks;
using PeltaVex.Core.Models.Navigation;
using PeltaVex.Core.Navigation;
using PeltaVex.Core.Services;

namespace PeltaVex.Core.ViewModels
{
    public class InitializationViewModel : BaseViewModel
    {
        
        public InitializationViewModel(IProvideDataService provideDataService, ITallevioCrashlyticsService tallevioCrashlyticsService) : base(provideDataService, tallevioCrashlyticsService)
        {
            
        }
        public override async Task Initialize()
        {
            // Awaited before navigating so that the base setup has finished before the login
            // screen is opened.
            await base.Initialize();
            await NavigationService.Navigate<LoginViewModel>();
        }
    }
}
