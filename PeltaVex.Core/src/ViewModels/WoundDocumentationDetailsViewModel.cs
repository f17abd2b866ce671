/*
 * Shows one wound documentation record in read-only form. Prepare receives the record's id and
 * loads it. It then fills the bound properties: localisation and origin designations, wound type
 * text, healing state, duration and the matching progress entry. Each setter raises a change
 * notification so the view refreshes as Prepare runs. Both commands act on state Prepare sets, so
 * they expect it to have run first. Opening an unread record marks it read and saves it back.
 */
using System;
using System.Linq;
using MvvmCross.Commands;
using PeltaVex.Core.Extensions;
using PeltaVex.Core.Models;
using PeltaVex.Core.Services;
using PeltaVex.Core.Enums;
using PeltaVex.Core.Navigation.Data;

namespace PeltaVex.Core.ViewModels
{
    public class WoundDocumentationDetailsViewModel : BaseViewModel<int>
    {
        private readonly IProcessDataService _processDataService;
        private string _localisation;
        private string _origin;
        private string _ext3;
        private string _dateDiffString;
        private string _woundtype;
        private int _woundNr;
        private bool woundhealingstatus;
        private Progress _currentProgress;
        private WoundDocu _wounddocu;
        private string _bowelMovement;

        public IMvxCommand ShowPhotosClick { get; }

        public IMvxCommand ShowLocalisationOverviewCommand { get; }

        public string Localisation
        {
            get => _localisation;
            set
            {
                _localisation = value;
                RaisePropertyChanged(() => Localisation);
            }
        }

        public string Origin
        {
            get => _origin;
            set
            {
                _origin = value;
                RaisePropertyChanged(() => Origin);
            }
        }
        public string Ext3
        {
            get => _ext3;
            set
            {
                _ext3 = value;
                RaisePropertyChanged(() => Ext3);
            }
        }

        /// <summary>
        /// These flags are worked out from Wounddocu on every read and raise no notification of
        /// their own. The string-backed ones are true only for the exact text "1".
        /// </summary>
        public bool IsPain => Wounddocu.Pain != 0;

        public bool IsInfection => this.Wounddocu.Infection != 0;

        public bool IsTasche => this.Wounddocu.IsTasche == "1";

        public bool IsUnterminierung => this.Wounddocu.IsUnterminierung == "1";

        public bool IsRecurrence => this.Wounddocu.Recurrence == "1";

        public string DateDiffString
        {
            get { return _dateDiffString; }
            set => SetProperty(ref _dateDiffString, value);
        }

        public string Woundtype
        {
            get { return _woundtype; }
            set
            {
                _woundtype = value;
                RaisePropertyChanged(() => Woundtype);
            }
        }

        public int WoundNr
        {
            get => _woundNr;
            set => SetProperty(ref _woundNr, value);
        }

        public bool WoundHealingStatus
        {
            get => woundhealingstatus;
            set => SetProperty(ref woundhealingstatus, value);
        }

        public Progress CurrentProgress
        {
            get { return _currentProgress; }
            set
            {
                // Assigning the value already held returns early, so no redundant notification is
                // raised.
                if (_currentProgress == value)
                {
                    return;
                }

                _currentProgress = value;
                RaisePropertyChanged(() => CurrentProgress);
            }
        }

        public WoundDocu Wounddocu
        {
            get { return _wounddocu; }
            set
            {
                _wounddocu = value;
                RaisePropertyChanged(() => Wounddocu);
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

        public WoundDocumentationDetailsViewModel(IProcessDataService processDataService,
            IProvideDataService provideDataService,
            ITallevioCrashlyticsService tallevioCrashlyticsService) : base(provideDataService, tallevioCrashlyticsService)
        {
            _processDataService = processDataService;

            ShowPhotosClick = new MvxCommand(DoShowPhotosClick);
            ShowLocalisationOverviewCommand = new MvxCommand(DoShowLocalisationImage);
        }

        private void DoShowPhotosClick()
        {
            // CurrentProgress comes from GetProgress. When no progress entry matched, it is a
            // freshly constructed Progress, so the id sent along is whatever that new instance
            // holds.
            var attachmentsInfo = new AttachmentsInfo()
            {
                ProgressId = CurrentProgress.Id,
                Mode = ProgressPhotosViewMode.Preview
            };

            NavigationService.Navigate<ProgressPhotosViewModel, AttachmentsInfo>(attachmentsInfo);
        }

        public override void Prepare(int parameter)
        {
            base.Prepare(parameter);

            // If no record has this id, Wounddocu stays null and every other property keeps its
            // previous value.
            Wounddocu = ProvideDataServiceInstance.GetWoundDocuById(parameter);

            if (Wounddocu != null)
            {
                CurrentProgress = GetProgress(Wounddocu);

                var localisation = ProvideDataServiceInstance.GetWounddocuLocalisationById(Wounddocu.Localisation);
                // A localisation number of -1 or higher shows the designation alone. A lower
                // number prefixes the record's localisation id, so localisation 12 with
                // designation "Arm" shows as "12-Arm".
                var locSuffix = localisation.GetLocalisationNumber() >= -1 ? localisation.Designation : $"{Wounddocu.Localisation}-{localisation.Designation}";
                Localisation = locSuffix;

                var origin = ProvideDataServiceInstance.GetWounddocuOriginById(Wounddocu.Origin);
                Origin = origin.Designation;

                WoundNr = Wounddocu.WoundNr;
                // Any wound type other than acute or chronic shows an empty string.
                Woundtype = Wounddocu.WoundType switch
                {
                    (int)WoundDocu.WoundTypeEnum.Acute => TextSource.GetText("wounddocu_woundtype_acute"),
                    (int)WoundDocu.WoundTypeEnum.Chronic => TextSource.GetText("wounddocu_woundtype_chronic"),
                    _ => string.Empty,
                };

                // A heal date before 1 January 1900, such as an unset DateTime.MinValue, counts as
                // not healed.
                WoundHealingStatus = Wounddocu.WoundHealDate >= new DateTime(1900, 01, 01);

                // Converted to local time before the duration is computed; the record itself
                // keeps its stored date.
                var localHealDate = Wounddocu.WoundHealDate.ToLocalTime();
                // A healed wound runs from the record date to the heal date. An open wound runs
                // from the record date to now. Days and Hours are separate parts of the span, so
                // 77 hours becomes 3 days and 5 hours, passed to the format text in that order.
                var timeSpan = WoundHealingStatus ? localHealDate - Wounddocu.Date : DateTime.Now - Wounddocu.Date;
                DateDiffString = string.Format(TextSource.GetText("addwounddocu_woundduration_current_format"), timeSpan.Days, timeSpan.Hours);

                // The record is written back only the first time it is opened. Later visits find
                // the flag already set and skip the update.
                if (!Wounddocu.EntryHasBeenRead)
                {
                    Wounddocu.EntryHasBeenRead = true;
                    _processDataService.UpdateWounddocu(Wounddocu, true);
                }
            }
        }

        /// <summary>
        /// Picks the first progress of the current client whose Point text equals the record id as
        /// a string, e.g. "42" for id 42. Falls back to a new Progress, so CurrentProgress is never
        /// null after Prepare found a record.
        /// </summary>
        private Progress GetProgress(WoundDocu woundDocu)
        {
            var catchphrase = TextSource.GetText("wounddocu_catch_phrase");
            return ProvideDataServiceInstance.GetProgressListForCurrentClient()
                .Where(p => p.Point == woundDocu.Id.ToString())
                .FirstOrDefault() ?? new Progress();
        }

        private void DoShowLocalisationImage()
        {
            // Passes the current client's full name as the navigation parameter.
            NavigationService.Navigate<LocalisationOverviewViewModel, string>(CurrentClient.Fullname);
        }
    }
}
