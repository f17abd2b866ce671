/*
 * Shows one fall report chosen by its id. Prepare loads the report, turns its integer yes/no
 * fields into booleans and looks up the designations of the family doctor, emergency doctor and
 * hospital from their ids. If the report has not been read yet, Prepare then sets its read flag
 * and passes it to the process service to store. Every property raises a change notification so
 * the bound view shows the values set in Prepare.
 */
using MvvmCross.Commands;
using MvvmCross.Navigation;
using PeltaVex.Core.Models;
using PeltaVex.Core.Services;

namespace PeltaVex.Core.ViewModels
{
    public class FallprotocolDetailsViewModel : BaseViewModel<int>
    {
        /// <summary>
        /// Used only to store the report once its read flag has been set.
        /// </summary>
        private readonly IProcessDataService _processDataService;
        private FallProtocol _fallprotocol;
        /// <summary>
        /// These booleans mirror integer fields of the report, where only 1 counts as true.
        /// </summary>
        private bool _areRelativesInformed;
        private bool _isDoctorInformed;
        private bool _areWitnessesSelected;
        private bool _isHospitalizationSelected;
        private bool _areMeasuresSelected;
        /// <summary>
        /// Display names taken from lookup tables, not ids.
        /// </summary>
        private string _familyDoctor;
        private string _emergencyDoctor;
        private string _hospital;

        public FallprotocolDetailsViewModel(
            IProcessDataService processDataService,
            IProvideDataService provideDataService,
            ITallevioCrashlyticsService tallevioCrashlyticsService)
            : base(provideDataService, tallevioCrashlyticsService)
        {
            _processDataService = processDataService;
        }

        /// <summary>
        /// The setter only notifies. The flag and designation properties are filled from the report
        /// in Prepare, not here.
        /// </summary>
        public FallProtocol Fallprotocol
        {
            get { return _fallprotocol; }
            set
            {
                _fallprotocol = value;
                RaisePropertyChanged(() => Fallprotocol);
            }
        }

        public bool AreRelativesInformed
        {
            get { return _areRelativesInformed; }
            set
            {
                _areRelativesInformed = value;
                RaisePropertyChanged(() => AreRelativesInformed);
            }
        }

        public bool IsDoctorInformed
        {
            get { return _isDoctorInformed; }
            set
            {
                _isDoctorInformed = value;
                RaisePropertyChanged(() => IsDoctorInformed);
            }
        }

        public bool AreWitnessesSelected
        {
            get { return _areWitnessesSelected; }
            set
            {
                _areWitnessesSelected = value;
                RaisePropertyChanged(() => AreWitnessesSelected);
            }
        }

        public bool IsHospitalizationSelected
        {
            get { return _isHospitalizationSelected; }
            set
            {
                _isHospitalizationSelected = value;
                RaisePropertyChanged(() => IsHospitalizationSelected);
            }
        }

        public bool AreMeasuresSelected
        {
            get { return _areMeasuresSelected; }
            set
            {
                _areMeasuresSelected = value;
                RaisePropertyChanged(() => AreMeasuresSelected);
            }
        }

        public string FamilyDoctor
        {
            get { return _familyDoctor; }
            set
            {
                _familyDoctor = value;
                RaisePropertyChanged(() => FamilyDoctor);
            }
        }

        public string EmergencyDoctor
        {
            get { return _emergencyDoctor; }
            set
            {
                _emergencyDoctor = value;
                RaisePropertyChanged(() => EmergencyDoctor);
            }
        }

        public string Hospital
        {
            get { return _hospital; }
            set
            {
                _hospital = value;
                RaisePropertyChanged(() => Hospital);
            }
        }

        public override void Prepare(int parameter)
        {
            base.Prepare(parameter);

            // The lines below read the report and the looked-up designations without null checks,
            // so the id must match a stored report that has a doctor and a hospital entry.
            Fallprotocol = ProvideDataServiceInstance.GetFallprotocolById(parameter);

            // For example, RelativesInform 1 gives true, while 0 or 2 gives false.
            AreRelativesInformed = Fallprotocol.RelativesInform == 1;
            AreWitnessesSelected = Fallprotocol.Witnesses == 1;
            IsDoctorInformed = Fallprotocol.Doctorinfo == 1;
            IsHospitalizationSelected = Fallprotocol.Hospitalization == 1;
            AreMeasuresSelected = Fallprotocol.Measures == 1;
            // Both doctors come from the same doctor lookup, resolved by two different ids of the
            // report.
            FamilyDoctor = ProvideDataServiceInstance.GetFallprotocolDoctorById(Fallprotocol.Familydoctor).Designation;
            EmergencyDoctor = ProvideDataServiceInstance.GetFallprotocolDoctorById(Fallprotocol.Emergencydoctor).Designation;
            Hospital = ProvideDataServiceInstance.GetFallprotocolHospitalById(Fallprotocol.Hospital).Designation;

            // A report that is already read is not stored again, so opening it again writes
            // nothing.
            if (Fallprotocol.EntryHasBeenRead)
                return;

            // The flag is set on the same instance that the view shows before that instance is
            // passed on to be stored.
            Fallprotocol.EntryHasBeenRead = true;
            _processDataService.UpdateFallProtocoll(Fallprotocol);
        }
    }
}
