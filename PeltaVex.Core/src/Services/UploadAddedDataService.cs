/*
 * Uploads locally added data to the server once a server URL is configured and the device is
 * online, and maps each outcome to a SyncResult. UploadAddedData is the entry point and hands off
 * to SyncData. SyncData asks the upload service whether the database holds new content, and only
 * then shows a loading dialog around the upload call. The dialog's title and message are read once
 * at construction through the lazily created TextSource binder.
 */
using System.Threading.Tasks;
using Prinonor.MvvmCross.Plugins.Popup;
using MvvmCross;
using MvvmCross.Localization;
using PeltaVex.Core.Models;
using Prinonor.MvvmCross.Plugins.NetworkConnection.Interface;
using Prinonor.MvvmCross.Plugins.Localisation;

namespace PeltaVex.Core.Services
{
    public class UploadAddedDataService : IUploadAddedDataService
    {
        #region #private Fields

        private readonly IProvideDataService _provideDataService;
        private readonly INetworkConnection _networkConnection;
        private readonly IUploadDataService _uploadDataService;
        private readonly IDialogService _dialogService;
        private readonly IPopupCreator _popupCreator;
        private readonly DialogOptions _upLoadDialogOptions;
        #endregion

        #region #Properties
        private IMvxLanguageBinder _textSource;

        public IMvxLanguageBinder TextSource
        {
            // Created on first access; building the dialog options in the constructor is that
            // first use.
            get { return _textSource ?? (_textSource = new EventedLanguageBinder("Prinonor", "Translations")); }
        }

        #endregion

        #region #Constructor

        public UploadAddedDataService(
            INetworkConnection networkConnection,
            IProvideDataService provideDataService,
            IUploadDataService uploadDataService,
            IDialogService dialogService,
            IPopupCreator popupCreator)
        {
            _networkConnection = networkConnection;
            _provideDataService = provideDataService;
            _uploadDataService = uploadDataService;
            _dialogService = dialogService;
            _popupCreator = popupCreator;

            _upLoadDialogOptions = new DialogOptions
            {
                Title = TextSource.GetText("dialog_loadingtitle"),
                Message = TextSource.GetText("dialog_uploadingmessage")
            };
        }

        #endregion

        #region #Public Methods

        /// <summary>
        /// An empty or whitespace URL gives Error before the network check, so a missing server
        /// setting is never reported as NoInternetConnection.
        /// </summary>
        public async Task<SyncResult> UploadAddedData()
        {
            // Resolved from the container on each call rather than injected.
            var settingsService = Mvx.IoCProvider.Resolve<ISettingsService>();
            var url = await settingsService.GetServerUrl();
            if (string.IsNullOrWhiteSpace(url))
                return SyncResult.Error;

            return _networkConnection.IsConnectedToNetwork()
                ? await SyncData()
                : SyncResult.NoInternetConnection;
        }

        #endregion

        #region #Private Methods

        private async Task<SyncResult> SyncData()
        {
            if (_uploadDataService.CheckDatabaseForNewContent())
            {
                _dialogService.ShowLoadingDialog(_upLoadDialogOptions);
                try
                {
                    // HideLoadingDialog also runs when the upload throws.
                    var result = await _uploadDataService.UploadAddedRestDataFiles();
                    // A false result maps to Error; an exception reaches the caller only after the
                    // dialog is hidden.
                    return result ? SyncResult.Success : SyncResult.Error;
                }
                finally
                {
                    _dialogService.HideLoadingDialog();
                }
            }

            // Reached without showing the dialog when nothing new is stored.
            return SyncResult.NoNewData;
        }

        #endregion
    }
}
