using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using PeltaVex.Core.Interfaces;
using PeltaVex.Core.Models.DataBase;
using PeltaVex.Infrastructure.Enums;
using PeltaVex.Infrastructure.Interfaces;
using PeltaVex.Infrastructure.Models.Parameters;

namespace PeltaVex.Core.ViewModels.CareDocumentation.Management.ProgressPages;

    /// <summary>
    /// The progress report page (ProgressPage): a new report (parameter AddProgressInfo) or one of
    /// the list opened to edit (parameter the Progress), with its text bricks, catchphrase,
    /// attachments and signature from BaseProgressViewModel.
    /// </summary>
    public partial class ProgressViewModel : BaseProgressViewModel
    {
        // Properties
        [ObservableProperty]
        private bool _isNewProgress = true;

        [ObservableProperty]
        private bool _isEditProgress;

        [ObservableProperty]
        private bool _progressBricksContainsPicture;

        // Ctor
        public ProgressViewModel(
            IDataManagerService dataManagerService,
            IClientDataProviderService clientDataProviderService,
            ITallevioDialogService dialogService,
            ITallevioNavigationService navigationService,
            IExportDataService exportDataService,
            IProgressDataProviderService progressDataProviderService,
            IStaffDataProviderService staffDataProviderService,
            IServiceDataProviderService serviceDataProviderService,
            IAttachmentsService attachmentsService)
            : base(dataManagerService, clientDataProviderService, dialogService, navigationService, exportDataService,
                progressDataProviderService, staffDataProviderService, serviceDataProviderService, attachmentsService)
        {
        }

        #region ViewModel
        // Lifecylce
        protected override async Task InitializeAsync()
        {
            await base.InitializeAsync();
            if (CurrentParameter is Progress progress)
            {
                await UpdateData(new AddProgressInfo { Mode = AddProgressMode.New });
                await SetProgress(progress);
            }
        }
        #endregion

        #region ViewModel methods

        /// <summary>
        /// The report opened from the list, with its stored attachments; its date, time and
        /// catchphrase are shown, and a stored signature marks it signed.
        /// </summary>
        private async Task SetProgress(Progress progress)
        {
            progress.Images = await _progressDataProviderService.GetImagesforProgress(progress.Id);
            CurrentProgress = progress;
            SelectedDate = progress.Date.Date;
            SelectedTime = progress.Date.TimeOfDay;
            SelectedCatchphrase = CatchphraseList.FirstOrDefault(c => c.Id == progress.Ext1 || c.ServerId == progress.Ext1);
            IsSigned = progress.Images.Any(i => i.Name == PROGRESS_SIGNATURE_FILE_NAME);
            IsNewProgress = false;
            IsEditProgress = true;
        }

        #endregion

        #region Misc
        [RelayCommand]
        private Task OpenMessenger() => NavigationService.NavigateToAsync<MessengerViewModel>();
        #endregion
    }
