/*
 * Exposes the current patient's ID and the current staff member's ID as bindable strings, which
 * are filled in during initialization. Each setter raises a change notification on every
 * assignment, even when the value has not changed.
 */
using System;
using System.Threading.Tasks;
using PeltaVex.Core.Services;

namespace PeltaVex.Core.ViewModels
{
    public class LifestageViewModel : BaseViewModel
    {
        private string _customerCode;
        private string _employerCode;
        public LifestageViewModel(IProvideDataService provideDataService, ITallevioCrashlyticsService tallevioCrashlyticsService) : base(provideDataService, tallevioCrashlyticsService)
        {
           
        }

        public override async Task Initialize()
        {
            // Runs the base setup before the codes are read from the current client and the
            // current staff member.
            await base.Initialize();
            CustomerCode = Convert.ToString(CurrentClient.PatientId);
            // Relies on CurrentStaff already being set on the data service, since its Id is read
            // without a null check.
            EmployerCode = Convert.ToString(ProvideDataServiceInstance.CurrentStaff.Id);
        }
        
        
        public string CustomerCode
        {
            get => _customerCode;
            set
            {
                _customerCode = value;
                RaisePropertyChanged(() => CustomerCode);
            }
        }

        

        public string EmployerCode
        {
            get => _employerCode;
            set
            {
                _employerCode = value;
                RaisePropertyChanged(() => EmployerCode);
            }
        }
        
    }
}
