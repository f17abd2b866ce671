using Prinonor.MvvmCross.Plugins.Popup;
using MvvmCross.Commands;
using MvvmCross.Plugin.Messenger;
using PeltaVex.Core.Messages;
using PeltaVex.Core.Models;
using PeltaVex.Core.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace PeltaVex.Core.ViewModels
{
    /// <summary>
    /// Lists the client's intake/output entries grouped into unread and read, and reloads when an
    /// ImportExportlistChangedMessage arrives.
    /// </summary>
    public class ImportExportListViewModel : BaseViewModel
    {
        private readonly IProcessDataService _processDataService;
        private readonly IPopupCreator _popupCreator;
        /// <summary>
        /// Static token: all instances share one subscription slot.
        /// </summary>
        private static MvxSubscriptionToken _mvxSubscription;
        private IEnumerable<IGrouping<string, ImportExport>> _groupedImportExportList;
        private MvxCommand _openAddImportExportCommand;
        private MvxCommand<ImportExport> _showImportExportDetailCommand;
        
        public ImportExportListViewModel(
            IProcessDataService processDataService,
            IPopupCreator popupCreator,
            IProvideDataService provideDataService,
            ITallevioCrashlyticsService tallevioCrashlyticsService)
            : base(provideDataService, tallevioCrashlyticsService)
        {
            _processDataService = processDataService;
            _popupCreator = popupCreator;
        }

        public IEnumerable<IGrouping<string, ImportExport>> GroupedImportExportList
        {
            get { return _groupedImportExportList; }
            set
            {
                _groupedImportExportList = value;
                RaisePropertyChanged(() => GroupedImportExportList);
            }
        }

        public List<ImportExport> ImportExportList { get; set; }

        public override async Task Initialize()
        {
            await base.Initialize();

            SubscribeSingle<ImportExportlistChangedMessage>(message =>
            {
                UpdateList();

            }, ref _mvxSubscription);

            UpdateList();
        }

        private void UpdateList()
        {
            ImportExportList = ProvideDataServiceInstance.GetImportExportListByClientId();

            foreach (var importExport in ImportExportList)
            {
                importExport.Unit = TextSource.GetText("importexport_unit");
                importExport.BilanzText = TextSource.GetText("importexport_bilanz");
                importExport.ImportText = TextSource.GetText("importexport_importhint");
                importExport.ExportText = TextSource.GetText("importexport_exporthint");
                // The balance is recomputed on every reload as intake minus output, so a negative
                // value means more output than intake.
                importExport.Bilanz = importExport.Import - importExport.Export;
                importExport.Initials = ProvideDataServiceInstance.GetInitialsByStaffId(importExport.StaffId);
            }

            // Constant group keys give at most one "new" and one "old" group. Empty sides are left
            // out, and new entries come first after the Union.
            var newItems = ImportExportList.Where(item => item.EntryHasBeenRead == false).GroupBy(item => TextSource.GetText("careplanning_newitems"));
            var oldItems = ImportExportList.Where(item => item.EntryHasBeenRead).GroupBy(item => TextSource.GetText("careplanning_olditems"));
            GroupedImportExportList = newItems.Union(oldItems).ToList();
        }

        /// <summary>
        /// Marks all unread entries as read and persists each one, behind a load dialog. The
        /// displayed grouping stays as it was until the next reload.
        /// </summary>
        public void UpdateAllValuesAsRead()
        {
            _popupCreator.ShowLoadDialog();
            var _unreadList = ImportExportList.Where(item => item.EntryHasBeenRead == false);
            foreach (var importExport in _unreadList)
            {
                importExport.EntryHasBeenRead = true;
                _processDataService.UpdateImportExport(importExport);
            }
            _popupCreator.HideLoadDialog();
        }

        public ICommand OpenAddImportExportCommand =>
        _openAddImportExportCommand ?? (_openAddImportExportCommand = new MvxCommand(DoOpenAddImportExportView));

        private void DoOpenAddImportExportView()
        {
            NavigationService.Navigate<AddImportExportViewModel>();
        }

        /// <summary>
        /// The lambda binds to the list item, and its Id selects the entry shown on the detail
        /// screen.
        /// </summary>
        public MvxCommand<ImportExport> ShowImportExportDetailCommand => _showImportExportDetailCommand ?? (_showImportExportDetailCommand = new MvxCommand<ImportExport>(DoShowImpoertExportDetailsView));

        private void DoShowImpoertExportDetailsView(ImportExport obj)
        {
            NavigationService.Navigate<ImportExportDetailsViewModel, int>(obj.Id);
        }
    }
}
