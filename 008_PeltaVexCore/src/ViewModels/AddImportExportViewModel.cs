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
    public class AddImportExportViewModel : BaseUploadableViewModel
    {
        private readonly IProcessDataService _processDataService;
        private readonly IPopupCreator _popupCreator;

        public SpinnerModel SelectedImportType
        {
            get => _selectedImporttype;
            set
            {
                _selectedImporttype = value;
                RaisePropertyChanged(() => SelectedImportType);
            }
        }
        public SpinnerModel SelectedExportType
        {
            get => _selectedExportType;
            set
            {
                _selectedExportType = value;
                RaisePropertyChanged(() => SelectedExportType);
            }
        }
        /// <summary>
        /// Same rule as the fall time: the fixed "dd.MM.yyyy HH:mm" form is tried first, then
        /// DateTime.Parse under the current culture, which throws on unparseable text; a future
        /// time is clamped to the current minute, for example 18:45 entered at 14:07:33 becomes
        /// 14:07, and a toast is shown.
        /// </summary>
        public string Date
        {
            get => _date;
            set
            {
                var date = DateTime.Now;
                if (!DateTime.TryParseExact(value, "dd.MM.yyyy HH:mm", null, DateTimeStyles.None, out var time))
                    time = DateTime.Parse(value);
                if (time > date)
                {
                    time = new DateTime(date.Year, date.Month, date.Day, date.Hour, date.Minute, 0);
                    _date = time.ToString("dd.MM.yyyy HH:mm");
                    _popupCreator.ShowToast(new ToastOptions(
                        TextSource.GetText("toast_featureTime"),
                        ToastOptions.ShowDuration.Long));
                }
                else
                    _date = value;
                RaisePropertyChanged(() => Date);
            }
        }
        public string Import
        {
            get => _import;
            set
            {
                _import = value;
                RaisePropertyChanged(() => Import);
            }
        }
        public string ImportComment
        {
            get => _importComment;
            set
            {
                _importComment = value;
                RaisePropertyChanged(() => ImportComment);
            }
        }
        public string Export
        {
            get => _export;
            set
            {
                _export = value;
                RaisePropertyChanged(() => Export);
            }
        }
        public string ExportComment
        {
            get => _exportComment;
            set
            {
                _exportComment = value;
                RaisePropertyChanged(() => ExportComment);
            }
        }
        public string CurrentNeeds
        {
            get => _currentNeeds;
            set
            {
                _currentNeeds = value;
                RaisePropertyChanged(() => CurrentNeeds);
            }
        }

        public List<SpinnerModel> ImportList { get; set; }
        public List<SpinnerModel> ExportList { get; set; }

        /// <summary>
        /// Selections start as placeholders with an empty Designation, so AddImportExport never
        /// dereferences null when nothing was picked.
        /// </summary>
        SpinnerModel _selectedImporttype = new SpinnerModel { Designation = "" };
        SpinnerModel _selectedExportType = new SpinnerModel { Designation = "" };
        string _date = "";
        string _import = "";
        string _importComment = "";
        string _export = "";
        string _exportComment = "";
        string _currentNeeds = "";

        public AddImportExportViewModel(
            IProcessDataService processDataService,
            IPopupCreator popupCreator,
            IProvideDataService provideDataService,
            ITallevioCrashlyticsService tallevioCrashlyticsService)
            : base(popupCreator, provideDataService, tallevioCrashlyticsService)
        {
            _processDataService = processDataService;
            _popupCreator = popupCreator;
        }

        public override async Task Initialize()
        {
            await base.Initialize();
            UpdateLists();
            Date = DateTime.Now.ToString("dd.MM.yyyy HH:mm");
        }

        /// <summary>
        /// An empty or null type list from the provider becomes one blank entry with Id 0, so each
        /// spinner always has an item.
        /// </summary>
        void UpdateLists()
        {
            ImportList = ProvideDataServiceInstance.GetImportExportImporttypeList();
            ExportList = ProvideDataServiceInstance.GetImportExportExporttypeList();
            ImportList = CheckSpinnerList(ImportList);
            ExportList = CheckSpinnerList(ExportList);
        }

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

        public async void AddImportExport()
        {
            // A Date not matching the fixed format leaves time at DateTime.MinValue; SpecifyKind
            // then only marks it local without shifting it.
            DateTime.TryParseExact(Date, "dd.MM.yyyy HH:mm", null, DateTimeStyles.None, out var time);
            time = DateTime.SpecifyKind(time, DateTimeKind.Local);
            // Amounts are parsed with the current culture, and text that does not parse, including
            // empty input, is sent as 0 instead of being rejected; for example, "1,5" reads as 1.5
            // only where the comma is the decimal separator.
            double.TryParse(Import, out var import);
            double.TryParse(Export, out var export);
            double.TryParse(CurrentNeeds, out var needs);
            try
            {
                // The three literal "" arguments fill parameters this screen has no input for.
                HandleSyncResult(await _processDataService.AddNewImportExport(
                    CurrentClient,
                    ProvideDataServiceInstance.CurrentStaff,
                    time,
                    import,
                    export,
                    SelectedImportType.Designation,
                    SelectedExportType.Designation,
                    ImportComment,
                    ExportComment,
                    "",
                    "",
                    "",
                    needs));
            }
            catch (UnauthorizedException)
            {
                HandleUnauthorizedException();
            }
        }

        public void BackPressedDialog()
        {
            var popupOptions = new PopupOptions(
                TextSource.GetText("back_popup_title"),
                TextSource.GetText("back_popup_message"),
                TextSource.GetText("dialog_yes"),
                TextSource.GetText("dialog_no"),
                async () => await CloseView(),
                () => { });
            Mvx.IoCProvider.Resolve<IPopupCreator>().ShowSimplePopup(popupOptions, false);
        }
    }
}
