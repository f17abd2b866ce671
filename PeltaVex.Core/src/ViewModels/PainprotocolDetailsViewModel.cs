/*
 * Loads one pain protocol record by integer id, turns each of its eleven item references into a
 * display designation, and exposes the record and those strings as bindable properties. Every
 * setter raises a property-changed notification, so a bound view refreshes as Prepare fills the
 * values in. Reads go through the inherited ProvideDataServiceInstance, and the single write goes
 * through the injected process-data service. The first time a record is opened, its
 * EntryHasBeenRead flag is set and the record is saved, so later opens skip the write.
 */
using PeltaVex.Core.Models;
using PeltaVex.Core.Services;

namespace PeltaVex.Core.ViewModels
{
    /// <summary>
    /// The int type argument of the base class matches the parameter that Prepare receives, which
    /// is the protocol id.
    /// </summary>
    public class PainprotocolDetailsViewModel : BaseViewModel<int>
    {
        /// <summary>
        /// Used only to save the record after its read flag changes.
        /// </summary>
        private readonly IProcessDataService _processDataService;

        /// <summary>
        /// Set once per Prepare call. Item1 to Item11 are derived from this record at that point.
        /// </summary>
        private PainProtocol _painprotocol;
        public PainProtocol Painprotocol
        {
            get => _painprotocol;
            set
            {
                _painprotocol = value;
                RaisePropertyChanged(() => Painprotocol);
            }
        }

        /// <summary>
        /// Item1 to Item11 hold designation text looked up from the record's item ids, not the ids
        /// themselves.
        /// </summary>
        private string _item1;

        public string Item1
        {
            get => _item1;
            set
            {
                _item1 = value;
                RaisePropertyChanged(() => Item1);
            }
        }
        private string _item2;

        public string Item2
        {
            get => _item2;
            set
            {
                _item2 = value;
                RaisePropertyChanged(() => Item2);
            }
        }
        private string _item3;

        public string Item3
        {
            get => _item3;
            set
            {
                _item3 = value;
                RaisePropertyChanged(() => Item3);
            }
        }
        private string _item4;

        public string Item4
        {
            get => _item4;
            set
            {
                _item4 = value;
                RaisePropertyChanged(() => Item4);
            }
        }
        private string _item5;

        public string Item5
        {
            get => _item5;
            set
            {
                _item5 = value;
                RaisePropertyChanged(() => Item5);
            }
        }
        private string _item6;

        public string Item6
        {
            get => _item6;
            set
            {
                _item6 = value;
                RaisePropertyChanged(() => Item6);
            }
        }
        private string _item7;

        public string Item7
        {
            get => _item7;
            set
            {
                _item7 = value;
                RaisePropertyChanged(() => Item7);
            }
        }
        private string _item8;

        public string Item8
        {
            get => _item8;
            set
            {
                _item8 = value;
                RaisePropertyChanged(() => Item8);
            }
        }
        private string _item9;

        public string Item9
        {
            get => _item9;
            set
            {
                _item9 = value;
                RaisePropertyChanged(() => Item9);
            }
        }
        private string _item10;

        public string Item10
        {
            get => _item10;
            set
            {
                _item10 = value;
                RaisePropertyChanged(() => Item10);
            }
        }
        private string _item11;

        public string Item11
        {
            get => _item11;
            set
            {
                _item11 = value;
                RaisePropertyChanged(() => Item11);
            }
        }

        /// <summary>
        /// The provide-data and crashlytics services are handed to the base class. Only the
        /// process-data service is kept here.
        /// </summary>
        public PainprotocolDetailsViewModel(
            IProcessDataService processDataService, 
            IProvideDataService provideDataService,
            ITallevioCrashlyticsService tallevioCrashlyticsService)
            : base(provideDataService,tallevioCrashlyticsService)
        {
            _processDataService = processDataService;
        }

        /// <summary>
        /// Calls base.Prepare before any lookup. The lookups use their results directly, so the id
        /// must match an existing protocol and every item id must resolve, or a
        /// NullReferenceException follows.
        /// </summary>
        public override void Prepare(int parameter)
        {
            base.Prepare(parameter);

            Painprotocol = ProvideDataServiceInstance.GetPainprotocolById(parameter);

            // Each ItemN id on the record goes to its own lookup method, and only that entry's
            // Designation string is kept.
            Item1 = ProvideDataServiceInstance.GetPainprotocolItem1ById(Painprotocol.Item1).Designation;
            Item2 = ProvideDataServiceInstance.GetPainprotocolItem2ById(Painprotocol.Item2).Designation;
            Item3 = ProvideDataServiceInstance.GetPainprotocolItem3ById(Painprotocol.Item3).Designation;
            Item4 = ProvideDataServiceInstance.GetPainprotocolItem4ById(Painprotocol.Item4).Designation;
            Item5 = ProvideDataServiceInstance.GetPainprotocolItem5ById(Painprotocol.Item5).Designation;
            Item6 = ProvideDataServiceInstance.GetPainprotocolItem6ById(Painprotocol.Item6).Designation;
            Item7 = ProvideDataServiceInstance.GetPainprotocolItem7ById(Painprotocol.Item7).Designation;
            Item8 = ProvideDataServiceInstance.GetPainprotocolItem8ById(Painprotocol.Item8).Designation;
            Item9 = ProvideDataServiceInstance.GetPainprotocolItem9ById(Painprotocol.Item9).Designation;
            Item10 = ProvideDataServiceInstance.GetPainprotocolItem10ById(Painprotocol.Item10).Designation;
            Item11 = ProvideDataServiceInstance.GetPainprotocolItem11ById(Painprotocol.Item11).Designation;

            // Records already marked as read return here, so opening them again writes nothing.
            if (Painprotocol.EntryHasBeenRead)
                return;

            // The flag is set before the update so that the saved record carries true.
            Painprotocol.EntryHasBeenRead = true;
            _processDataService.UpdatePainProtocoll(Painprotocol);
        }
    }
}
