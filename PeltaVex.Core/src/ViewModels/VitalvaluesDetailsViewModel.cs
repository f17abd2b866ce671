/*
 * Detail page for one vital-values entry, looked up by the integer id passed to Prepare. Prepare
 * loads the entry, turns its four coded fields into display designations through separate lookups,
 * and on first viewing marks the entry read and saves it. Setters raise change notification on
 * every assignment.
 */
using MvvmCross.ViewModels;
using PeltaVex.Core.Models;
using PeltaVex.Core.Services;

namespace PeltaVex.Core.ViewModels
{
    /// <summary>
    /// The navigation parameter is the vital-values id.
    /// </summary>
    public class VitalvaluesDetailsViewModel : BaseViewModel<int>
    {
        #region Fields

        /// <summary>
        /// Used here only to save the read flag.
        /// </summary>
        private readonly IProcessDataService _processDataService;
        private Vitalvalues _vitalvalues;
        private string _bowelMovement;
        private string _vitalReserve1;
        private string _vitalReserve2;
        private string _vitalReserve3;

        #endregion
        #region Constructor

        public VitalvaluesDetailsViewModel(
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

            // Loaded first, because its fields are the ids for the four lookups below.
            Vitalvalues = ProvideDataServiceInstance.GetVitalvaluesById(parameter);
            // Each field holds an id that is resolved into its designation text, e.g.
            // BowelMovement goes through the bowel-movement lookup.
            BowelMovement = ProvideDataServiceInstance.GetBowelmovementVitalvalueById(Vitalvalues.BowelMovement).Designation;
            VitalReserve1 = ProvideDataServiceInstance.GetVitalReserve1VitalvalueById(Vitalvalues.VitalReserve1).Designation;
            VitalReserve2 = ProvideDataServiceInstance.GetVitalReserve2VitalvalueById(Vitalvalues.VitalReserve2).Designation;
            VitalReserve3 = ProvideDataServiceInstance.GetVitalReserve3VitalvalueById(Vitalvalues.VitalReserve3).Designation;

            // Saves only on the first view, so reopening a read entry causes no write.
            if (!Vitalvalues.EntryHasBeenRead)
            {
                Vitalvalues.EntryHasBeenRead = true;

                _processDataService.UpdateVitalValues(Vitalvalues);
            }
        }

        #endregion
        #region Properties

        /// <summary>
        /// Notifies on every assignment, even with an unchanged value.
        /// </summary>
        public Vitalvalues Vitalvalues
        {
            get { return _vitalvalues; }
            set
            {
                _vitalvalues = value;
                RaisePropertyChanged(() => Vitalvalues);
            }
        }

        public string BowelMovement
        {
            get { return _bowelMovement; }
            set
            {
                _bowelMovement = value;
                RaisePropertyChanged(() => BowelMovement);
            }
        }

        public string VitalReserve1
        {
            get { return _vitalReserve1; }
            set
            {
                _vitalReserve1 = value;
                RaisePropertyChanged(() => VitalReserve1);
            }
        }

        public string VitalReserve2
        {
            get { return _vitalReserve2; }
            set
            {
                _vitalReserve2 = value;
                RaisePropertyChanged(() => VitalReserve2);
            }
        }

        public string VitalReserve3
        {
            get { return _vitalReserve3; }
            set
            {
                _vitalReserve3 = value;
                RaisePropertyChanged(() => VitalReserve3);
            }
        }
        #endregion
    }
}
