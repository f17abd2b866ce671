using System;
using System.Threading.Tasks;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using MvvmCross.Plugin.Messenger;
using PeltaVex.Core.Messages;
using PeltaVex.Core.Models;
using PeltaVex.Core.Services;
using PeltaVex.Core.Services.Exceptions;
using System.Globalization;
using Prinonor.MvvmCross.Plugins.Popup;

namespace PeltaVex.Core.ViewModels
{
    /// <summary>
    /// Editing screen for one client's biography: Initialize loads the stored record into
    /// string-backed properties, and SaveChanges converts them back to typed values and sends them
    /// to the data service.
    /// </summary>
    public class BiographyEditDetailsViewModel : BaseUploadableViewModel
    {
        private readonly IProcessDataService _processDataService;
        /// <summary>
        /// Format of the biography timestamp. Date is kept as text in this form, and SaveChanges
        /// parses it back with ParseExact, so changing it here changes both sides. Example:
        /// "05.03.2021 14:30".
        /// </summary>
        private const string DateTimeFormat = "dd.MM.yyyy HH:mm";
        /// <summary>
        /// Format of every death date, with day first and no time. "07.11.1998" parses to 7
        /// November 1998 with the invariant culture.
        /// </summary>
        private const string DateFormat = "dd.MM.yyyy";
        private Client _currentClient;
        private string _date;
        private readonly IPopupCreator _popupCreator;
        private string father;
        private string fatherProfession;
        private DateTime? fatherDeathDate;
        private string mother;
        private string motherProfession;
        private DateTime? motherDeathDate;
        private string sibling1;
        private DateTime? sibling1DeathDate;
        private string sibling2;
        private DateTime? sibling2DeathDate;
        private string sibling3;
        private DateTime? sibling3DeathDate;
        private string child1;
        private DateTime? child1DeathDate;
        private string child2;
        private DateTime? child2DeathDate;
        private string child3;
        private DateTime? child3DeathDate;
        private string childhood;
        private string schoolEducation;
        private string formativeContemporaryEvents;
        private string marriage;
        private string houseMovings;
        private string specialEvents;
        private string livingConditions;
        private string relatedPeople;
        private string hobby;
        private string diets;
        private string miscellaneous;
        private string notes;
        private bool anticoagulate;
        private string allergies;
        private string mobilityFactor;

        public BiographyEditDetailsViewModel(IProcessDataService processDataService, IPopupCreator popupCreator, IProvideDataService provideDataService, ITallevioCrashlyticsService tallevioCrashlyticsService) : base(popupCreator, provideDataService, tallevioCrashlyticsService)
        {
            _processDataService = processDataService;
            _popupCreator = popupCreator;
        }

        public override async Task Initialize()
        {
            await base.Initialize();

            // The fields are filled in declaration order. The Date setter runs first and can show
            // a toast if the stored date lies in the future.
            Biography bio = ProvideDataServiceInstance.GetBiographyByClientId();
            Date = bio.Date.ToString(DateTimeFormat);
            Father = bio.Father;
            // The death dates are written to the backing fields, not through the string
            // properties. Their setters call ParseExact, which cannot take a null value, and here
            // no change notification is raised for them.
            fatherDeathDate = bio.FatherDeathDate;
            FatherProfession = bio.FatherProfession;
            Mother = bio.Mother;
            motherDeathDate = bio.MotherDeathDate;
            MotherProfession = bio.MotherProfession;
            Sibling1 = bio.Sibling1;
            Sibling2 = bio.Sibling2;
            Sibling3 = bio.Sibling3;
            sibling1DeathDate = bio.Sibling1DeathDate;
            sibling2DeathDate = bio.Sibling2DeathDate;
            sibling3DeathDate = bio.Sibling3DeathDate;
            Child1 = bio.Child1;
            Child2 = bio.Child2;
            Child3 = bio.Child3;
            child1DeathDate = bio.Child1DeathDate;
            child2DeathDate = bio.Child2DeathDate;
            child3DeathDate = bio.Child3DeathDate;
            Childhood = bio.Childhood;
            SchoolEducation = bio.SchoolEducation;
            FormativeContemporaryEvents = bio.FormativeContemporaryEvents;
            Marriage = bio.Marriage;
            HouseMovings = bio.HouseMovings;
            SpecialEvents = bio.SpecialEvents;
            LivingConditions = bio.LivingConditions;
            RelatedPeople = bio.RelatedPeople;
            Hobby = bio.Hobby;
            Diets = bio.Diets;
            Miscellaneous = bio.Miscellaneous;
            Notes = bio.Notes;
            Anticoagulate = bio.Anticoagulate;
            Allergies = bio.Allergies;
            // A MobilityFactor with no value becomes an empty string here, and SaveChanges turns
            // an empty or whitespace string back into null.
            MobilityFactor = bio.MobilityFactor.ToString();
        }     

        public string Date
        {
            get => _date;
            // The value is accepted either in DateTimeFormat or in whatever DateTime.Parse reads
            // under the current culture. An unparseable value throws from Parse, and the field is
            // then left unchanged.
            set
            {
                var currentDate = DateTime.Now;
                DateTime tempDate;

                if (!DateTime.TryParseExact(value, DateTimeFormat, null, DateTimeStyles.None, out tempDate))
                {
                    tempDate = DateTime.Parse(value);
                }

                // Can not set a date to future
                if (tempDate > currentDate)
                {
                    tempDate = new DateTime(currentDate.Year, currentDate.Month, currentDate.Day, currentDate.Hour, currentDate.Minute, 0);

                    _date = tempDate.ToString(DateTimeFormat);

                    _popupCreator.ShowToast(new ToastOptions(TextSource.GetText("toast_featureTime"), ToastOptions.ShowDuration.Short));
                }
                else
                {
                    // A past value is stored as it was typed, not reformatted. A value accepted
                    // only by DateTime.Parse can therefore still reach SaveChanges in a form that
                    // its ParseExact rejects.
                    _date = value;
                }
                // Notification is raised even when the value has not changed, so a binding sees
                // the clamped text replace the input.
                RaisePropertyChanged(() => Date);
            }
        }

        public string Father
        {
            get => father;
            set => SetProperty(ref father, value);
        }

        /// <summary>
        /// Reads as an empty string when no date is set. Writes must use "dd.MM.yyyy"; any other
        /// text, including the empty string, throws a FormatException and leaves the old date in
        /// place. The same holds for every death-date property below.
        /// </summary>
        public string FatherDeathDate
        {
            get => fatherDeathDate?.ToString(DateFormat) ?? string.Empty;
            set
            {
                fatherDeathDate = DateTime.ParseExact(value, DateFormat, CultureInfo.InvariantCulture);
                RaisePropertyChanged(() => FatherDeathDate);
            }
        }

        public string FatherProfession
        {
            get => fatherProfession;
            set => SetProperty(ref fatherProfession, value);
        }

        public string Mother
        {
            get => mother;
            set => SetProperty(ref mother, value);
        }

        public string MotherDeathDate
        {
            get => motherDeathDate?.ToString(DateFormat) ?? string.Empty;
            set
            {
                motherDeathDate = DateTime.ParseExact(value, DateFormat, CultureInfo.InvariantCulture);
                RaisePropertyChanged(() => MotherDeathDate);
            }
        }

        public string MotherProfession
        {
            get => motherProfession;
            set => SetProperty(ref motherProfession, value);
        }

        public string Sibling1
        {
            get => sibling1;
            set => SetProperty(ref sibling1, value);
        }

        public string Sibling1DeathDate
        {
            get => sibling1DeathDate?.ToString(DateFormat) ?? string.Empty;
            set
            {
                sibling1DeathDate = DateTime.ParseExact(value, DateFormat, CultureInfo.InvariantCulture);
                RaisePropertyChanged(() => Sibling1DeathDate);
            }
        }

        public string Sibling2
        {
            get => sibling2;
            set => SetProperty(ref sibling2, value);
        }

        public string Sibling2DeathDate
        {
            get => sibling2DeathDate?.ToString(DateFormat) ?? string.Empty;
            set
            {
                sibling2DeathDate = DateTime.ParseExact(value, DateFormat, CultureInfo.InvariantCulture);
                RaisePropertyChanged(() => Sibling2DeathDate);
            }
        }

        public string Sibling3
        {
            get => sibling3;
            set => SetProperty(ref sibling3, value);
        }

        public string Sibling3DeathDate
        {
            get => sibling3DeathDate?.ToString(DateFormat) ?? string.Empty;
            set
            {
                sibling3DeathDate = DateTime.ParseExact(value, DateFormat, CultureInfo.InvariantCulture);
                RaisePropertyChanged(() => Sibling3DeathDate);
            }
        }

        public string Child1
        {
            get => child1;
            set => SetProperty(ref child1, value);
        }

        public string Child1DeathDate
        {
            get => child1DeathDate?.ToString(DateFormat) ?? string.Empty;
            set
            {
                child1DeathDate = DateTime.ParseExact(value, DateFormat, CultureInfo.InvariantCulture);
                RaisePropertyChanged(() => Child1DeathDate);
            }
        }

        public string Child2
        {
            get => child2;
            set => SetProperty(ref child2, value);
        }

        public string Child2DeathDate
        {
            get => child2DeathDate?.ToString(DateFormat) ?? string.Empty;
            set
            {
                child2DeathDate = DateTime.ParseExact(value, DateFormat, CultureInfo.InvariantCulture);
                RaisePropertyChanged(() => Child2DeathDate);
            }
        }

        public string Child3
        {
            get => child3;
            set => SetProperty(ref child3, value);
        }

        public string Child3DeathDate
        {
            get => child3DeathDate?.ToString(DateFormat) ?? string.Empty;
            set
            {
                child3DeathDate = DateTime.ParseExact(value, DateFormat, CultureInfo.InvariantCulture);
                RaisePropertyChanged(() => Child3DeathDate);
            }
        }

        public string Childhood
        {
            get => childhood;
            set => SetProperty(ref childhood, value);
        }

        public string SchoolEducation
        {
            get => schoolEducation;
            set => SetProperty(ref schoolEducation, value);
        }

        public string FormativeContemporaryEvents
        {
            get => formativeContemporaryEvents;
            set => SetProperty(ref formativeContemporaryEvents, value);
        }

        public string Marriage
        {
            get => marriage;
            set => SetProperty(ref marriage, value);
        }

        public string HouseMovings
        {
            get => houseMovings;
            set => SetProperty(ref houseMovings, value);
        }

        public string SpecialEvents
        {
            get => specialEvents;
            set => SetProperty(ref specialEvents, value);
        }

        public string LivingConditions
        {
            get => livingConditions;
            set => SetProperty(ref livingConditions, value);
        }

        public string RelatedPeople
        {
            get => relatedPeople;
            set => SetProperty(ref relatedPeople, value);
        }

        public string Hobby
        {
            get => hobby;
            set => SetProperty(ref hobby, value);
        }

        public string Diets
        {
            get => diets;
            set => SetProperty(ref diets, value);
        }

        public string Miscellaneous
        {
            get => miscellaneous;
            set => SetProperty(ref miscellaneous, value);
        }

        public string Notes
        {
            get => notes;
            set => SetProperty(ref notes, value);
        }

        public bool Anticoagulate
        {
            get => anticoagulate;
            set => SetProperty(ref anticoagulate, value);
        }

        public string Allergies
        {
            get => allergies;
            set => SetProperty(ref allergies, value);
        }

        /// <summary>
        /// Kept as text for the input field. SaveChanges parses it as an int, so non-numeric text
        /// throws there.
        /// </summary>
        public string MobilityFactor
        {
            get => mobilityFactor;
            set => SetProperty(ref mobilityFactor, value);
        }

        /// <summary>
        /// Asks for confirmation before leaving. "Yes" closes the view without saving, and "No"
        /// does nothing.
        /// </summary>
        public void BackPressedDialog()
        {
            var popupOptions = new PopupOptions(TextSource.GetText("back_popup_title"), TextSource.GetText("back_popup_message"), TextSource.GetText("dialog_yes"), TextSource.GetText("dialog_no"), async () =>
                await CloseView(), () =>
                { });

            _popupCreator.ShowSimplePopup(popupOptions);
        }

        /// <summary>
        /// Despite the name, this throws on a badly formatted value. Only a null or empty string is
        /// mapped to null, which is what the death-date getters return when no date is set.
        /// </summary>
        private DateTime? TryParseDate(string date) =>
            (!string.IsNullOrEmpty(date) ? (DateTime?)DateTime.ParseExact(date, DateFormat, CultureInfo.InvariantCulture) : null);

        /// <summary>
        /// Only an UnauthorizedException is handled here. Parse failures from Date, the death dates
        /// or MobilityFactor propagate to the caller.
        /// </summary>
        public async Task SaveChanges()
        {
            try
            {
                var syncResult = await _processDataService.UpdateBiography(
                    ProvideDataServiceInstance.CurrentStaff,
                    DateTime.ParseExact(Date, DateTimeFormat, CultureInfo.InvariantCulture),
                    Father,
                    TryParseDate(FatherDeathDate),
                    FatherProfession,
                    Mother,
                    TryParseDate(MotherDeathDate),
                    MotherProfession,
                    Sibling1,
                    Sibling2,
                    Sibling3,
                    TryParseDate(Sibling1DeathDate),
                    TryParseDate(Sibling2DeathDate),
                    TryParseDate(Sibling3DeathDate),
                    Child1,
                    Child2,
                    Child3,
                    TryParseDate(Child1DeathDate),
                    TryParseDate(Child2DeathDate),
                    TryParseDate(Child3DeathDate),
                    Childhood,
                    SchoolEducation,
                    FormativeContemporaryEvents,
                    Marriage,
                    HouseMovings,
                    SpecialEvents,
                    LivingConditions,
                    RelatedPeople,
                    Hobby,
                    Diets,
                    Miscellaneous,
                    Notes,
                    Anticoagulate,
                    Allergies,
                    !string.IsNullOrWhiteSpace(MobilityFactor) ? (int?)int.Parse(MobilityFactor) : null);

                HandleSyncResult(syncResult);
            }
            catch (UnauthorizedException)
            {
                HandleUnauthorizedException();
            }
        }
    }
}
