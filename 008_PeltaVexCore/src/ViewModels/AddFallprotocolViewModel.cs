using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net.Http;
using System.Threading.Tasks;
using Prinonor.MvvmCross.Plugins.Popup;
using MvvmCross;
using PeltaVex.Core.Models;
using PeltaVex.Core.Services;
using PeltaVex.Core.Services.Exceptions;
using Microsoft.Extensions.Logging;
using PeltaVex.Core.Resources;

namespace PeltaVex.Core.ViewModels
{
    public class AddFallprotocolViewModel : BaseUploadableViewModel
    {
        private readonly IProcessDataService _processDataService;
        private readonly IPopupCreator _popupCreator;

        public SpinnerModel SelectedFallsite
        {
            get => _selectedFallsite;
            set
            {
                _selectedFallsite = value;
                RaisePropertyChanged(() => SelectedFallsite);
            }
        }
        public SpinnerModel SelectedFallart
        {
            get => _selectedFallart;
            set
            {
                _selectedFallart = value;
                RaisePropertyChanged(() => SelectedFallart);
            }
        }
        public SpinnerModel SelectedFallcause
        {
            get => _selectedFallcause;
            set
            {
                _selectedFallcause = value;
                RaisePropertyChanged(() => SelectedFallcause);
            }
        }
        public SpinnerModel SelectedInjurytype
        {
            get => _selectedInjurytype;
            set
            {
                _selectedInjurytype = value;
                RaisePropertyChanged(() => SelectedInjurytype);
            }
        }
        public SpinnerModel SelectedFootwear
        {
            get => _selectedFootwear;
            set
            {
                _selectedFootwear = value;
                RaisePropertyChanged(() => SelectedFootwear);
            }
        }
        public SpinnerModel SelectedPrecautions
        {
            get => _selectedPrecautions;
            set
            {
                _selectedPrecautions = value;
                RaisePropertyChanged(() => SelectedPrecautions);
            }
        }
        public SpinnerModel SelectedAid
        {
            get => _selectedAid;
            set
            {
                _selectedAid = value;
                RaisePropertyChanged(() => SelectedAid);
            }
        }
        public SpinnerModel SelectedInjurysite
        {
            get => _selectedInjurysite;
            set
            {
                _selectedInjurysite = value;
                RaisePropertyChanged(() => SelectedInjurysite);
            }
        }

        public SpinnerModel SelectedSituationAfterFall { get => _selectedSituationAfterFall; set => SetProperty(ref _selectedSituationAfterFall, value); }
        public SpinnerModel SelectedDoctor
        {
            get => _selectedDoctor;
            set
            {
                _selectedDoctor = value;
                RaisePropertyChanged(() => SelectedDoctor);
            }
        }
        public SpinnerModel SelectedEmergencyDoctor
        {
            get => _selectedEmergencyDoctor;
            set
            {
                _selectedEmergencyDoctor = value;
                RaisePropertyChanged(() => SelectedEmergencyDoctor);
            }
        }
        public SpinnerModel SelectedHospital
        {
            get => _selectedHospital;
            set
            {
                _selectedHospital = value;
                RaisePropertyChanged(() => SelectedHospital);
            }
        }
        public string FallsiteComment
        {
            get => _fallsiteComment;
            set
            {
                _fallsiteComment = value;
                RaisePropertyChanged(() => FallsiteComment);
            }
        }
        public string FallartComment
        {
            get => _fallartComment;
            set
            {
                _fallartComment = value;
                RaisePropertyChanged(() => FallartComment);
            }
        }
        public string FallcauseComment
        {
            get => _fallcauseComment;
            set
            {
                _fallcauseComment = value;
                RaisePropertyChanged(() => FallcauseComment);
            }
        }
        public string InjurytypeComment
        {
            get => _injurytypeComment;
            set
            {
                _injurytypeComment = value;
                RaisePropertyChanged(() => InjurytypeComment);
            }
        }
        public string SituationAfterFallComment { get => _situationAfterFallComment; set => SetProperty(ref _situationAfterFallComment, value); }
        public string FootwearComment
        {
            get => _footwearComment;
            set
            {
                _footwearComment = value;
                RaisePropertyChanged(() => FootwearComment);
            }
        }
        public string PrecautionsComment
        {
            get => _precautionsComment;
            set
            {
                _precautionsComment = value;
                RaisePropertyChanged(() => PrecautionsComment);
            }
        }
        public string AidComment
        {
            get => _aidComment;
            set
            {
                _aidComment = value;
                RaisePropertyChanged(() => AidComment);
            }
        }
        public string InjurysiteComment
        {
            get => _injurysiteComment;
            set
            {
                _injurysiteComment = value;
                RaisePropertyChanged(() => InjurysiteComment);
            }
        }
        public string RelativesComment
        {
            get => _relativesComment;
            set
            {
                _relativesComment = value;
                RaisePropertyChanged(() => RelativesComment);
            }
        }
        public string WitnessesComment
        {
            get => _witnessesComment;
            set
            {
                _witnessesComment = value;
                RaisePropertyChanged(() => WitnessesComment);
            }
        }
        public string InformDoctorComment
        {
            get => _informDoctorComment;
            set
            {
                _informDoctorComment = value;
                RaisePropertyChanged(() => InformDoctorComment);
            }
        }
        public string DoctorComment
        {
            get => _doctorComment;
            set
            {
                _doctorComment = value;
                RaisePropertyChanged(() => DoctorComment);
            }
        }
        public string MeasuresComment
        {
            get => _measuresComment;
            set
            {
                _measuresComment = value;
                RaisePropertyChanged(() => MeasuresComment);
            }
        }
        public bool AreRelativesInformed
        {
            get => _areRelativesInformed;
            set
            {
                _areRelativesInformed = value;
                RaisePropertyChanged(() => AreRelativesInformed);
            }
        }
        public bool IsWitnessesSelected
        {
            get => _isWitnessesSelected;
            set
            {
                _isWitnessesSelected = value;
                RaisePropertyChanged(() => IsWitnessesSelected);
            }
        }
        public bool IsDoctorInformed
        {
            get => _isDoctorInformed;
            set
            {
                _isDoctorInformed = value;
                RaisePropertyChanged(() => IsDoctorInformed);
            }
        }
        public bool IsHospitalizationSelected
        {
            get => _isHospitalizationSelected;
            set
            {
                _isHospitalizationSelected = value;
                RaisePropertyChanged(() => IsHospitalizationSelected);
            }
        }
        public bool IsMeasuresSelected
        {
            get => _isMeasuresSelected;
            set
            {
                _isMeasuresSelected = value;
                RaisePropertyChanged(() => IsMeasuresSelected);
            }
        }
        public string Falltime
        {
            get => _falltime;
            set
            {
                // The value arrives either in the fixed "dd.MM.yyyy HH:mm" form or, failing that,
                // in any form DateTime.Parse accepts under the current culture; the fallback
                // throws FormatException on text neither accepts, including null.
                var date = DateTime.Now;
                if (!DateTime.TryParseExact(value, "dd.MM.yyyy HH:mm", null, DateTimeStyles.None, out var time))
                    time = DateTime.Parse(value);
                // A time later than now is clamped to the current minute with seconds dropped, so
                // "12.03.2024 18:45" entered at 14:07:33 becomes "12.03.2024 14:07" and a toast is
                // shown.
                if (time > date)
                {
                    time = new DateTime(date.Year, date.Month, date.Day, date.Hour, date.Minute, 0);
                    // Only the clamped branch rewrites the text into the fixed format; an accepted
                    // value is stored exactly as given, even when it came through the culture
                    // fallback.
                    _falltime = time.ToString("dd.MM.yyyy HH:mm");
                    _popupCreator.ShowToast(new ToastOptions(
                        TextSource.GetText("toast_featureTime"),
                        ToastOptions.ShowDuration.Long));
                }
                else
                    _falltime = value;
                // Raised in both branches, so the bound view shows the clamped time instead of
                // what was typed.
                RaisePropertyChanged(() => Falltime);
            }
        }

        public List<SpinnerModel> FallsiteList { get; set; }
        public List<SpinnerModel> FallartList { get; set; }
        public List<SpinnerModel> FallcauseList { get; set; }
        public List<SpinnerModel> InjurytypeList { get; set; }
        public List<SpinnerModel> SituationAfterFallList { get; set; }
        public List<SpinnerModel> FootwearList { get; set; }
        public List<SpinnerModel> PrecautionsList { get; set; }
        public List<SpinnerModel> AidList { get; set; }
        public List<SpinnerModel> InjurysiteList { get; set; }
        public List<SpinnerModel> DoctorList { get; set; }
        public List<SpinnerModel> HospitalList { get; set; }

        /// <summary>
        /// Every selection starts as a placeholder with an empty Designation rather than null, so
        /// AddFallprotocol can read Designation and Id without a null check when nothing was
        /// picked.
        /// </summary>
        SpinnerModel _selectedFallsite = new SpinnerModel { Designation = "" };
        SpinnerModel _selectedFallart = new SpinnerModel { Designation = "" };
        SpinnerModel _selectedFallcause = new SpinnerModel { Designation = "" };
        SpinnerModel _selectedInjurytype = new SpinnerModel { Designation = "" };
        SpinnerModel _selectedFootwear = new SpinnerModel { Designation = "" };
        SpinnerModel _selectedPrecautions = new SpinnerModel { Designation = "" };
        SpinnerModel _selectedAid = new SpinnerModel { Designation = "" };
        SpinnerModel _selectedInjurysite = new SpinnerModel { Designation = "" };
        SpinnerModel _selectedSituationAfterFall = new SpinnerModel { Designation = "" };
        SpinnerModel _selectedDoctor = new SpinnerModel { Designation = "" };
        SpinnerModel _selectedEmergencyDoctor = new SpinnerModel { Designation = "" };
        SpinnerModel _selectedHospital = new SpinnerModel { Designation = "" };
        /// <summary>
        /// Comments default to an empty string, so an untouched field is sent as "" rather than
        /// null.
        /// </summary>
        string _fallsiteComment = "";
        string _fallartComment = "";
        string _fallcauseComment = "";
        string _injurytypeComment = "";
        string _situationAfterFallComment = "";
        string _footwearComment = "";
        string _precautionsComment = "";
        string _aidComment = "";
        string _injurysiteComment = "";
        string _relativesComment = "";
        string _witnessesComment = "";
        string _informDoctorComment = "";
        string _doctorComment = "";
        string _measuresComment = "";
        bool _areRelativesInformed;
        bool _isWitnessesSelected;
        bool _isDoctorInformed;
        bool _isHospitalizationSelected;
        bool _isMeasuresSelected;
        string _falltime = "";

        public AddFallprotocolViewModel(
            IProcessDataService processDataService,
            IPopupCreator popupCreator,
            IProvideDataService provideDataService,
            ITallevioCrashlyticsService tallevioCrashlyticsService)
            : base(popupCreator, provideDataService, tallevioCrashlyticsService)
        {
            _processDataService = processDataService;
            _popupCreator = popupCreator;
        }

        /// <summary>
        /// Lists are loaded before Falltime is set so the spinners have their items when the view
        /// binds; setting Falltime through the property runs the future-time check and raises the
        /// change notification.
        /// </summary>
        public override async Task Initialize()
        {
            await base.Initialize();
            UpdateLists();
            Falltime = DateTime.Now.ToString("dd.MM.yyyy HH:mm");
        }

        /// <summary>
        /// Each list is replaced with a single blank entry when the provider returns null or
        /// nothing, so the spinners always have at least one item; SituationAfterFallList is not
        /// passed through CheckSpinnerList and keeps whatever the provider returned.
        /// </summary>
        void UpdateLists()
        {
            FallsiteList = ProvideDataServiceInstance.GetFallprotocolFallsiteList();
            FallartList = ProvideDataServiceInstance.GetFallprotocolFallartList();
            FallcauseList = ProvideDataServiceInstance.GetFallprotocolFallcauseList();
            InjurytypeList = ProvideDataServiceInstance.GetFallprotocolInjurytypeList();
            SituationAfterFallList = ProvideDataServiceInstance.GetFallprotocolSituationAfterList();
            FootwearList = ProvideDataServiceInstance.GetFallprotocolFootwearList();
            PrecautionsList = ProvideDataServiceInstance.GetFallprotocolPrecautionsList();
            AidList = ProvideDataServiceInstance.GetFallprotocolAidList();
            InjurysiteList = ProvideDataServiceInstance.GetFallprotocolInjurysiteList();
            DoctorList = ProvideDataServiceInstance.GetFallprotocolDoctorList();
            HospitalList = ProvideDataServiceInstance.GetFallprotocolHospitalList();

            FallsiteList = CheckSpinnerList(FallsiteList);
            FallartList = CheckSpinnerList(FallartList);
            FallcauseList = CheckSpinnerList(FallcauseList);
            InjurytypeList = CheckSpinnerList(InjurytypeList);
            FootwearList = CheckSpinnerList(FootwearList);
            PrecautionsList = CheckSpinnerList(PrecautionsList);
            AidList = CheckSpinnerList(AidList);
            InjurysiteList = CheckSpinnerList(InjurysiteList);
            DoctorList = CheckSpinnerList(DoctorList);
            HospitalList = CheckSpinnerList(HospitalList);
        }

        /// <summary>
        /// Returns the list unchanged when it has entries; otherwise returns a new one-item list
        /// whose only entry has Id 0 and an empty Designation.
        /// </summary>
        List<SpinnerModel> CheckSpinnerList(List<SpinnerModel> list)
        {
            if (list == null || list.Count == 0)
            {
                list = new List<SpinnerModel>
                {
                    new SpinnerModel
                    {
                        Id = 0,
                        Designation = ""
                    }
                };
            }
            return list;
        }

        /// <summary>
        /// Flags are sent as 1 or 0, selections as their Designation text, and doctor, emergency
        /// doctor and hospital as their Id, so the blank placeholder sends Id 0.
        /// </summary>
        public async void AddFallprotocol()
        {
            var doctorInformed = IsDoctorInformed ? 1 : 0;
            var measuresSelected = IsMeasuresSelected ? 1 : 0;
            var hospitalization = IsHospitalizationSelected ? 1 : 0;
            var relativesInformed = AreRelativesInformed ? 1 : 0;
            var witnessesSelected = IsWitnessesSelected ? 1 : 0;

            // If Falltime does not match the fixed format the result is ignored and time stays
            // DateTime.MinValue.
            DateTime.TryParseExact(Falltime, "dd.MM.yyyy HH:mm", null, DateTimeStyles.None, out var time);
            // Marks the parsed wall-clock time as local without shifting it, so any later
            // conversion to UTC treats it as device time.
            time = DateTime.SpecifyKind(time, DateTimeKind.Local);
            try
            {
                // The two literal "" arguments fill parameters this screen has no input for.
                HandleSyncResult(await _processDataService.AddNewFallprotocol(
                    CurrentClient,
                    ProvideDataServiceInstance.CurrentStaff,
                    time,
                    SelectedFallsite.Designation,
                    FallsiteComment,
                    SelectedFallart.Designation,
                    FallartComment,
                    SelectedFallcause.Designation,
                    FallcauseComment,
                    SelectedInjurytype.Designation,
                    InjurytypeComment,
                    "",
                    SelectedFootwear.Designation,
                    "",
                    MeasuresComment,
                    InformDoctorComment,
                    DoctorComment,
                    SelectedSituationAfterFall.Designation,
                    SituationAfterFallComment,
                    SelectedInjurysite.Designation,
                    InjurysiteComment,
                    doctorInformed,
                    measuresSelected,
                    FootwearComment,
                    SelectedPrecautions.Designation,
                    PrecautionsComment,
                    SelectedAid.Designation,
                    AidComment,
                    SelectedDoctor.Id,
                    SelectedEmergencyDoctor.Id,
                    hospitalization,
                    SelectedHospital.Id,
                    relativesInformed,
                    RelativesComment,
                    witnessesSelected,
                    WitnessesComment));
            }
            catch (UnauthorizedException)
            {
                HandleUnauthorizedException();
            }
        }

        /// <summary>
        /// Asks for confirmation before leaving; only "yes" closes the view, and "no" does nothing.
        /// </summary>
        public void BackPressedDialog()
        {
            var popupOptions = new PopupOptions(
                TextSource.GetText("back_popup_title"),
                TextSource.GetText("back_popup_message"),
                TextSource.GetText("dialog_yes"),
                TextSource.GetText("dialog_no"),
                async () => await CloseView(),
                () => { });
            // The popup creator is resolved from the IoC container here rather than taken from the
            // injected _popupCreator field.
            Mvx.IoCProvider.Resolve<IPopupCreator>().ShowSimplePopup(popupOptions, false);
        }
    }
}
