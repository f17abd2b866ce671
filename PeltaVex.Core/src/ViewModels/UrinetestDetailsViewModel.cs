/*
 * Detail page for one urine test, looked up by the integer id passed to Prepare. Prepare loads the
 * test and its expert's designation from the data-provider service, and on first viewing marks the
 * entry read and saves it through the process-data service. Each property setter raises change
 * notification on every assignment.
 */
using MvvmCross.ViewModels;
using PeltaVex.Core.Models;
using PeltaVex.Core.Services;

namespace PeltaVex.Core.ViewModels
{
    /// <summary>
    /// The navigation parameter is the urine test id.
    /// </summary>
    public class UrinetestDetailsViewModel : BaseViewModel<int>
    {
        #region Fields

        /// <summary>
        /// Used here only to save the read flag.
        /// </summary>
        private readonly IProcessDataService _processDataService;
        private string _expert;
        private string _lc;
        private string _nitrit;
        private string _ph;
        private string _protein;
        private string _glucose;
        private string _ketone;
        private string _urobilinogen;
        private string _bilirubin;
        private string _blood;
        private string _hemoglobin;
        private Urinetest _urineTest;
        
        #endregion

        #region Constructor

        public UrinetestDetailsViewModel(
            IProcessDataService processDataService,
            IProvideDataService provideDataService, 
            ITallevioCrashlyticsService tallevioCrashlyticsService) : base(provideDataService, tallevioCrashlyticsService)
        {
            _processDataService = processDataService;
        }

        #endregion

        #region Methods
        
        public override void Prepare(int parameter)
        {
            base.Prepare(parameter);

            // The id lookup must come first, because its ExpertId feeds the next lookup.
            UrineTest = ProvideDataServiceInstance.GetUrinetestById(parameter);
            // Only the expert's designation is kept for display, not the expert record.
            Expert = ProvideDataServiceInstance.GetUrinetestExpertById(UrineTest.ExpertId).Designation;            

            // Saves only when the flag flips from false to true, so reopening a read entry writes
            // nothing.
            if (!UrineTest.EntryHasBeenRead)
            {
                // Set on the loaded object before the update call, so that call receives the
                // changed flag.
                UrineTest.EntryHasBeenRead = true;
                _processDataService.UpdateUrineTest(UrineTest);
            }
        }

        #endregion
        
        #region Properties

        /// <summary>
        /// Unlike SetProperty, these setters notify even when the new value equals the old one.
        /// </summary>
        public string Expert
        {
            get { return _expert; }
            set
            {
                _expert = value;
                RaisePropertyChanged(() => Expert);
            }
        }

        public string Lc
        {
            get { return _lc; }
            set
            {
                _lc = value;
                RaisePropertyChanged(() => Lc);
            }
        }

        public string Nitrit
        {
            get { return _nitrit; }
            set
            {
                _nitrit = value;
                RaisePropertyChanged(() => Nitrit);
            }
        }

        public string Ph
        {
            get { return _ph; }
            set
            {
                _ph = value;
                RaisePropertyChanged(() => Ph);
            }
        }

        public string Protein
        {
            get { return _protein; }
            set
            {
                _protein = value;
                RaisePropertyChanged(() => Protein);
            }
        }

        public string Glucose
        {
            get { return _glucose; }
            set
            {
                _glucose = value;
                RaisePropertyChanged(() => Glucose);
            }
        }

        public string Ketone
        {
            get { return _ketone; }
            set
            {
                _ketone = value;
                RaisePropertyChanged(() => Ketone);
            }
        }

        public string Urobilinogen
        {
            get { return _urobilinogen; }
            set
            {
                _urobilinogen = value;
                RaisePropertyChanged(() => Urobilinogen);
            }
        }

        public string Bilirubin
        {
            get { return _bilirubin; }
            set
            {
                _bilirubin = value;
                RaisePropertyChanged(() => Bilirubin);
            }
        }

        public string Blood
        {
            get { return _blood; }
            set
            {
                _blood = value;
                RaisePropertyChanged(() => Blood);
            }
        }

        public string Hemoglobin
        {
            get { return _hemoglobin; }
            set
            {
                _hemoglobin = value;
                RaisePropertyChanged(() => Hemoglobin);
            }
        }

        /// <summary>
        /// Holds the loaded model; its read flag may already have been changed by Prepare.
        /// </summary>
        public Urinetest UrineTest
        {
            get { return _urineTest; }
            set
            {
                _urineTest = value;
                RaisePropertyChanged(() => UrineTest);
            }
        }
        #endregion
    }
}
