/*
 * Shows one import/export record chosen by its id. Prepare loads it, computes its balance as
 * import minus export and, on the first opening only, marks it read and stores it through the
 * process service.
 */
using MvvmCross.Commands;
using PeltaVex.Core.Models;
using PeltaVex.Core.Services;

namespace PeltaVex.Core.ViewModels
{
    public class ImportExportDetailsViewModel : BaseViewModel<int>
    {
        private readonly IProcessDataService _processDataService;
        private ImportExport _importExport;

        public ImportExportDetailsViewModel(
            IProcessDataService processDataService,
            IProvideDataService provideDataService,
            ITallevioCrashlyticsService tallevioCrashlyticsService)
            : base(provideDataService, tallevioCrashlyticsService)
        {
            _processDataService = processDataService;
        }

        public ImportExport ImportExport
        {
            get { return _importExport; }
            set
            {
                _importExport = value;
                RaisePropertyChanged(() => ImportExport);
            }
        }

        public override void Prepare(int parameter)
        {
            base.Prepare(parameter);

            ImportExport = ProvideDataServiceInstance.GetImportExportById(parameter);
            // Recomputed on every opening. For example, 1500 in and 1200 out gives 300, and 800 in
            // and 1000 out gives -200.
            ImportExport.Bilanz = ImportExport.Import - ImportExport.Export;

            // Records that are already read are not stored again.
            if (ImportExport.EntryHasBeenRead)
                return;

            ImportExport.EntryHasBeenRead = true;
            _processDataService.UpdateImportExport(ImportExport);
        }
    }
}
