using Prinonor.MvvmCross.Plugins.Popup;
using Microsoft.Extensions.Logging;
using MvvmCross;
using PeltaVex.Core.Models;
using PeltaVex.Core.Services;
using PeltaVex.Core.Services.Exceptions;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;

namespace PeltaVex.Core.ViewModels
{
    /// <summary>
    /// View model for recording the client's vital values, including weight and height with a
    /// body-mass index computed as either changes.
    /// </summary>
    public class AddVitalvaluesViewModel : BaseUploadableViewModel
    {
        #region ViewModel Properties

        /// <summary>
        /// the pulse
        /// </summary>
        public string Pulse
        {
            get => _pulse;
            set { _pulse = value; RaisePropertyChanged(() => Pulse); }
        }

        public string Temperature
        {
            get => _temperature;
            set { _temperature = value; RaisePropertyChanged(() => Temperature); }
        }

        public string BloodpressureSys
        {
            get => _bloodpressureSys;
            set { _bloodpressureSys = value; RaisePropertyChanged(() => BloodpressureSys); }
        }

        public string BloodpressureDia
        {
            get => _bloodpressureDia;
            set { _bloodpressureDia = value; RaisePropertyChanged(() => BloodpressureDia); }
        }

        public string Bloodsugar
        {
            get => _bloodsugar;
            set { _bloodsugar = value; RaisePropertyChanged(() => Bloodsugar); }
        }

        public string Date
        {
            get => _date;
            set
            {
                var now = DateTime.Now;
                // Parses the exact "dd.MM.yyyy HH:mm" format first and falls back to
                // DateTime.Parse, which throws for text it cannot read.
                if (!DateTime.TryParseExact(value, "dd.MM.yyyy HH:mm", null, DateTimeStyles.None, out var inputTime))
                {
                    inputTime = DateTime.Parse(value);
                }

                // Times in the future are replaced by the current minute without seconds and a
                // toast is shown; earlier times keep the text as given.
                if (inputTime > now)
                {
                    inputTime = new DateTime(now.Year, now.Month, now.Day, now.Hour, now.Minute, 0);
                    _date = inputTime.ToString("dd.MM.yyyy HH:mm");
                    _popupCreator.ShowToast(new ToastOptions(TextSource.GetText("toast_featureTime")));
                }
                else
                {
                    _date = value;
                }

                RaisePropertyChanged(() => Date);
            }
        }

        /// <summary>
        /// Weight and height are strings using invariant culture, so a decimal point is expected,
        /// and a comma value fails the parse and leaves the BMI unchanged.
        /// </summary>
        public string Weight
        {
            get => _weight;
            set
            {
                // Unlike the other properties this setter raises no change notification for Weight
                // itself, only Bmi changes when it is recalculated.
                _weight = value;

                if (!string.IsNullOrEmpty(Height))
                {
                    try
                    {
                        var weight = double.Parse(Weight, CultureInfo.InvariantCulture);
                        // Height is entered in centimetres and converted to metres; for 70 kg and
                        // 175 cm the result is 70 / (1.75 * 1.75) = "22.86".
                        var height = double.Parse(Height, CultureInfo.InvariantCulture) / 100;
                        // A zero height gives a division result of infinity, not an exception, so
                        // Bmi then shows that value instead of being skipped.
                        Bmi = Math.Round(weight / (height * height), 2).ToString("0.00", CultureInfo.InvariantCulture);
                    }
                    catch (Exception ex)
                    {
                        // Parse failures while a value is partly typed are expected, so they are
                        // only traced and the previous BMI stays.
                        _log.LogTrace("Unable to calculate BMI: " + ex.Message);
                    }
                }
            }
        }

        public string Height
        {
            get => _height;
            set
            {
                _height = value;

                // The BMI is recalculated only once both values are present; an empty partner
                // value leaves Bmi as it was.
                if (!string.IsNullOrEmpty(Weight))
                {
                    try
                    {
                        var weight = double.Parse(Weight, CultureInfo.InvariantCulture);
                        var height = double.Parse(Height, CultureInfo.InvariantCulture) / 100;
                        // The same formula as in Weight, e.g. 80 kg and 180 cm give 80 / 3.24 =
                        // "24.69".
                        Bmi = Math.Round(weight / (height * height), 2).ToString("0.00", CultureInfo.InvariantCulture);
                    }
                    catch (Exception ex)
                    {
                        _log.LogTrace("Unable to calculate BMI: " + ex.Message);
                    }
                }
            }
        }

        public string Bmi
        {
            get => _bmi;
            set { _bmi = value; RaisePropertyChanged(() => Bmi); }
        }

        public string Comment
        {
            get => _comment;
            set
            {
                _comment = value;
                RaisePropertyChanged(() => Comment);
            }
        }

        public string SelectedPulse
        {
            get => _selectedPulse;
            set { _selectedPulse = value; RaisePropertyChanged(() => SelectedPulse); }
        }

        public string SelectedTemperature
        {
            get => _selectedTemperature;
            set { _selectedTemperature = value; RaisePropertyChanged(() => SelectedTemperature); }
        }

        public string SelectedBloodpressure
        {
            get => _selectedBloodpressure;
            set { _selectedBloodpressure = value; RaisePropertyChanged(() => SelectedBloodpressure); }
        }

        public string SelectedBloodsugar
        {
            get => _selectedBloodsugar;
            set { _selectedBloodsugar = value; RaisePropertyChanged(() => SelectedBloodsugar); }
        }

        public string SelectedWeight
        {
            get => _selectedWeight;
            set { _selectedWeight = value; RaisePropertyChanged(() => SelectedWeight); }
        }

        public SpinnerModel SelectedBowelMovement
        {
            get => _selectedBowelMovement;
            set { _selectedBowelMovement = value; RaisePropertyChanged(() => SelectedBowelMovement); }
        }

        public SpinnerModel SelectedVitalReserve1
        {
            get => _selectedVitalReserve1;
            set { _selectedVitalReserve1 = value; RaisePropertyChanged(() => SelectedVitalReserve1); }
        }

        public SpinnerModel SelectedVitalReserve2
        {
            get => _selectedVitalReserve2;
            set { _selectedVitalReserve2 = value; RaisePropertyChanged(() => SelectedVitalReserve2); }
        }

        public SpinnerModel SelectedVitalReserve3
        {
            get => _selectedVitalReserve3;
            set { _selectedVitalReserve3 = value; RaisePropertyChanged(() => SelectedVitalReserve3); }
        }

        public List<SpinnerModel> BowelMovementList { get; set; }

        public List<SpinnerModel> VitalReserve1List { get; set; }

        public List<SpinnerModel> VitalReserve2List { get; set; }

        public List<SpinnerModel> VitalReserve3List { get; set; }
        #endregion

        #region ViewModel Variables
        private string _pulse = "";
        private string _temperature = "";
        private string _bloodpressureSys = "";
        private string _bloodpressureDia = "";
        private string _bloodsugar = "";
        private string _date;

        private string _weight = "";

        private string _height = "";

        private string _bmi;

        private string _comment = "";

        private string _selectedPulse = "";

        private string _selectedTemperature = "";

        private string _selectedBloodpressure = "";

        private string _selectedBloodsugar = "";

        private string _selectedWeight = "";

        private readonly IPopupCreator _popupCreator;

        private SpinnerModel _selectedBowelMovement = new SpinnerModel() { Designation = "" };

        private SpinnerModel _selectedVitalReserve1 = new SpinnerModel() { Designation = "" };

        private SpinnerModel _selectedVitalReserve2 = new SpinnerModel() { Designation = "" };

        private SpinnerModel _selectedVitalReserve3 = new SpinnerModel() { Designation = "" };
        #endregion

        private readonly IProcessDataService _processDataService;

        private readonly ILogger<AddVitalvaluesViewModel> _log;

        public AddVitalvaluesViewModel(IProcessDataService processDataService, IPopupCreator popupCreator, ILogger<AddVitalvaluesViewModel> log, IProvideDataService provideDataService, ITallevioCrashlyticsService tallevioCrashlyticsService) : base(popupCreator, provideDataService, tallevioCrashlyticsService)
        {
            _processDataService = processDataService;

            _popupCreator = popupCreator;

            _log = log;
        }

        /// <summary>
        /// Lists are filled before Date is set to now, which is never in the future and so shows no
        /// toast.
        /// </summary>
        public override async Task Initialize()
        {
            await base.Initialize();
            UpdateLists();
            Date = DateTime.Now.ToString("dd.MM.yyyy HH:mm");
        }

        /// <summary>
        /// gets the lists for the spinners from provide data service
        /// </summary>
        private void UpdateLists()
        {
            BowelMovementList = ProvideDataServiceInstance.GetBowelmovementVitalvalues();
            VitalReserve1List = ProvideDataServiceInstance.GetReserve1Vitalvalues();
            VitalReserve2List = ProvideDataServiceInstance.GetReserve2Vitalvalues();
            VitalReserve3List = ProvideDataServiceInstance.GetReserve3Vitalvalues();

            // check if list is empty and add default entry
            if(BowelMovementList == null || BowelMovementList.Count == 0)
            {
                BowelMovementList = new List<SpinnerModel>
                {
                    new SpinnerModel(){ Id = 0, Designation = ""}
                };
            }
            if(VitalReserve1List == null || VitalReserve1List.Count == 0)
            {
                VitalReserve1List = new List<SpinnerModel>
                {
                    new SpinnerModel(){ Id = 0, Designation = ""}
                };
            }
            if(VitalReserve2List == null || VitalReserve2List.Count == 0)
            {
                VitalReserve2List = new List<SpinnerModel>
                {
                    new SpinnerModel(){ Id = 0, Designation = ""}
                };
            }
            if(VitalReserve3List == null || VitalReserve3List.Count == 0)
            {
                VitalReserve3List = new List<SpinnerModel>
                {
                    new SpinnerModel(){ Id = 0, Designation = ""}
                };
            }

        }

        /// <summary>
        /// Async void for the view to call; only UnauthorizedException is handled and other
        /// failures propagate.
        /// </summary>
        public async void AddVitalvalues()
        {
            // On a format mismatch the result remains DateTime.MinValue and is still submitted.
            DateTime.TryParseExact(Date, "dd.MM.yyyy HH:mm", null, DateTimeStyles.None, out var result);

            // The time is flagged as local so it is read in the device's time zone.
            result = DateTime.SpecifyKind(result, DateTimeKind.Local);

            try
            {
                // Positional arguments must follow AddNewVitalvalues' parameter order; Height is
                // sent as entered and Bmi is not sent.
                HandleSyncResult(await _processDataService.AddNewVitalvalues(CurrentClient, ProvideDataServiceInstance.CurrentStaff,
                        result, Pulse, SelectedPulse, Temperature, SelectedTemperature, BloodpressureSys, BloodpressureDia,
                        SelectedBloodpressure, Bloodsugar, SelectedBloodsugar, Weight, SelectedWeight, Height, SelectedBowelMovement.Id,
                        SelectedVitalReserve1.Id, SelectedVitalReserve2.Id, SelectedVitalReserve3.Id, Comment, string.Empty,
                        string.Empty, string.Empty));
            }
            catch (UnauthorizedException)
            {
                HandleUnauthorizedException();
            }
        }

        #region Back Button Dialog
        /// <summary>
        /// shows dialog if back button was pressed to ask if the user is shure he wants to close the view
        /// </summary>
        public void BackPressedDialog()
        {
            // Only the yes button closes the view; no leaves everything as it is.
            PopupOptions options = new PopupOptions(TextSource.GetText("back_popup_title"), TextSource.GetText("back_popup_message"),
                TextSource.GetText("dialog_yes"), TextSource.GetText("dialog_no"),
                async () =>
                {
                    await CloseView();
                },
                () =>
                {
                    // do nothing
                });
            Mvx.IoCProvider.Resolve<IPopupCreator>().ShowSimplePopup(options);
        }
        #endregion
    }
}
