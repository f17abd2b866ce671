/*
 * Shows the current client's documents as a list and opens or downloads one when it is picked.
 * Initialization fetches the documents by the client's PatientId and wraps them for display. A
 * document already downloaded is opened in an external app. Any other document is downloaded
 * behind a loading dialog, then the list is refreshed and the downloaded copy is opened. Download
 * and open failures become error popups, and an unauthorized download offers a route back to
 * login.
 */
using Prinonor.MvvmCross.Plugins.Popup;
using PeltaVex.Core.Converters;
using PeltaVex.Core.Models;
using PeltaVex.Core.Services;
using PeltaVex.Core.Services.Exceptions;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace PeltaVex.Core.ViewModels.Fragments
{
    public class ClientdataCoreDataViewModel : BaseViewModel
    {
        private List<Document> _documentList;
        public List<Document> DocumentList
        {
            get
            {
                return _documentList;
            }

            set
            {
                // Lists are compared by reference, so assigning the same instance after changing
                // its contents raises no change notification.
                if (_documentList == value)
                    return;

                _documentList = value;

                RaisePropertyChanged(() => DocumentList);
            }
        }

        private List<DocumentWrap> _documentWrapList;
        public List<DocumentWrap> DocumentWrapList
        {
            get
            {
                return _documentWrapList;
            }

            set
            {
                if (_documentWrapList == value)
                    return;

                _documentWrapList = value;

                RaisePropertyChanged(() => DocumentWrapList);
            }
        }

        protected readonly DocumentWrapConverter Converter = new DocumentWrapConverter();

        private IDocumentService _documentService;
        private IPopupCreator _popupCreator;
        private IOpenFilesService _openDocumentsService;

        public ClientdataCoreDataViewModel(
            IPopupCreator popupCreator,
            IDocumentService documentService,
            IOpenFilesService openDocumentsService,
            IProvideDataService provideDataService,
            ITallevioCrashlyticsService tallevioCrashlyticsService
            ) : base(provideDataService, tallevioCrashlyticsService)
        {
            _popupCreator = popupCreator;
            _documentService = documentService;
            _openDocumentsService = openDocumentsService;
        }

        public override async Task Initialize()
        {
            await base.Initialize();
            UpdateData();
        }

        /// <summary>
        /// Being async void, this cannot be awaited: Initialize finishes before either list is
        /// filled, and callers continue while the fetch runs.
        /// </summary>
        public async void UpdateData()
        {
            DocumentList = await _documentService.GetDocumentListByClientId(this.CurrentClient.PatientId);
            // The wrappers are rebuilt from the freshly fetched list each time, and the converter
            // receives this view model along with the documents.
            DocumentWrapList = Converter.ConvertToWrapperClass(DocumentList, this);
        }

        public void DoDownloadOrOpenFile(Document doc)
        {
            // Only a non-null document flagged as downloaded skips the download path.
            if (doc != null && doc.IsDownloaded)
            {
                DoOpenFile(doc);
                return;
            }

            DoDownloadFile(doc);
        }

        private async void DoDownloadFile(Document doc)
        {
            var popup = new PopupOptions(TextSource.GetText("dialog_loadingtitle"), TextSource.GetText("dialog_loadingmessage"));
            _popupCreator.ShowLoadDialog(popup);

            try
            {
                var downloadedDocument = await _documentService.DownloadDocumentToDatabase(doc.Id, doc.Path);

                // The refresh is not awaited, so the list reload runs alongside the open that
                // follows.
                UpdateData();
                // The dialog is hidden before the external app is launched so it does not stay up
                // behind it.
                _popupCreator.HideLoadDialog();
                DoOpenFile(downloadedDocument);
            }
            catch (DocumentListLoadException)
            {
                // When the download throws, the try block's hide is skipped, so each catch must
                // close the loading dialog itself.
                _popupCreator.HideLoadDialog();
                var popupError = new PopupOptions(TextSource.GetText("toast_error"), TextSource.GetText("toast_errorwhiledownloading"));
                _popupCreator.ShowSimplePopup(popupError, false);
            }
            catch (UnauthorizedException)
            {
                _popupCreator.HideLoadDialog();
                var popupError = new PopupOptions(
                    TextSource.GetText("toast_error"),
                    TextSource.GetText("dialog_reloginFailed"),
                    null,
                    null,
                    NavigateToLogin,
                    null
                    );
                _popupCreator.ShowSimplePopup(popupError, false);
            }

        }

        private void NavigateToLogin()
        {
            ClearTopAndShowViewModel<LoginViewModel>();
        }

        private void DoOpenFile(Document doc)
        {
            try
            {
                _openDocumentsService.OpenWithExternalApp(doc);
            }
            catch (Exception)
            {
                var popupError = new PopupOptions(TextSource.GetText("toast_error"), TextSource.GetText("toast_error_openappintentfailed"));
                _popupCreator.ShowSimplePopup(popupError, false);
            }
        }
    }
}
