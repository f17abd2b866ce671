/*
 * Extends BaseViewModel with upload-result handling in three layers of MvvmCross view models. The
 * non-generic layer reads the settings. Only when the API version is 2 and instant sync is on does
 * it show a success toast or an error popup, and then it closes the view or runs a close action
 * the caller passed in. The single-parameter layer keeps the navigation parameter and stores it as
 * JSON in the saved-state bundle, so a restore feeds it back through Prepare. The two-parameter
 * layer adds a close that returns a result, and cancels a pending completion source when the view
 * finishes.
 */
using System.Threading.Tasks;
using Prinonor.MvvmCross.Plugins.Popup;
using Newtonsoft.Json;
using PeltaVex.Core.Models;
using PeltaVex.Core.Services;
using MvvmCross;
using MvvmCross.Core;
using MvvmCross.ViewModels;

namespace PeltaVex.Core.ViewModels
{
    public class BaseUploadableViewModel<TParameter, TResult> : BaseUploadableViewModel<TParameter>, IMvxViewModel<TParameter, TResult>
        where TResult : class
    {
        public BaseUploadableViewModel(IPopupCreator popupCreator, IProvideDataService provideDataService, ITallevioCrashlyticsService tallevioCrashlyticsService)
            : base(popupCreator, provideDataService, tallevioCrashlyticsService)
        {
        }

        /// <summary>
        /// ViewDestroy cancels this only when the view is finishing and the task has not already
        /// ended, so code awaiting it is not left waiting forever.
        /// </summary>
        public TaskCompletionSource<object> CloseCompletionSource { get; set; }

        protected async Task<bool> Close(TResult result)
        {
            // Hands the result back through the navigation service to whoever navigated here
            // expecting a TResult.
            return await NavigationService.Close(this, result);
        }

        public override Task<bool> Close()
        {
            return base.Close();
        }

        public override void ViewDestroy(bool viewFinishing = true)
        {
            // When viewFinishing is false the view is only being torn down, not finished, so the
            // source is left pending.
            if (viewFinishing && CloseCompletionSource != null && !CloseCompletionSource.Task.IsCompleted && !CloseCompletionSource.Task.IsFaulted)
            {
                this.CloseCompletionSource?.TrySetCanceled();
            }

            base.ViewDestroy(viewFinishing);
        }
    }

    public class BaseUploadableViewModel<TParameter> : BaseUploadableViewModel, IMvxViewModel<TParameter>
    {
        public const string PARAMETER_KEY = "PARAMETER_KEY";

        public TParameter Parameter { get; protected set; }

        public BaseUploadableViewModel(IPopupCreator popupCreator, IProvideDataService provideDataService, ITallevioCrashlyticsService tallevioCrashlyticsService) : base(popupCreator, provideDataService, tallevioCrashlyticsService)
        {
        }

        protected override void SaveStateToBundle(IMvxBundle bundle)
        {
            base.SaveStateToBundle(bundle);
            // The JSON string is written under PARAMETER_KEY, which ReloadFromBundle reads back; a
            // null Parameter is written as the JSON literal null and comes back as
            // default(TParameter).
            bundle.Data.Add(PARAMETER_KEY, JsonConvert.SerializeObject(Parameter));
        }

        protected override void ReloadFromBundle(IMvxBundle state)
        {
            base.ReloadFromBundle(state);

            string serializedParameter = null;
            // If the bundle data is missing, the lookup is skipped, serializedParameter stays null
            // and Prepare is not called.
            state.SafeGetData()?.TryGetValue(PARAMETER_KEY, out serializedParameter);

            if (serializedParameter != null)
            {
                var restoredParameter = JsonConvert.DeserializeObject<TParameter>(serializedParameter);
                // Going through the virtual Prepare, not setting Parameter directly, lets
                // overrides rebuild any state they derive from the parameter.
                Prepare(restoredParameter);
            }
        }

        public virtual void Prepare(TParameter parameter)
        {
            Parameter = parameter;
        }
    }

    public class BaseUploadableViewModel : BaseViewModel
    {
        private readonly IPopupCreator _popupCreator;

        public BaseUploadableViewModel(IPopupCreator popupCreator, IProvideDataService provideDataService, ITallevioCrashlyticsService tallevioCrashlyticsService)
            : base(provideDataService, tallevioCrashlyticsService)
        {
            _popupCreator = popupCreator;
        }

        /// <summary>
        /// Fire-and-forget: the caller returns before the settings load. With ApiVersion 1, or with
        /// InstantSync off, no feedback is shown and the close runs at once. Success shows a short
        /// toast and closes, Error closes only after the popup is confirmed, and any other result
        /// closes silently.
        /// </summary>
        protected async void HandleSyncResult(SyncResult result, System.Action closeAction = null)
        {
            var settings = await Mvx.IoCProvider.Resolve<ISettingsService>().GetSettings(true);

            if (settings.ApiVersion != 2 || !settings.InstantSync)
            {
                await TryInvokeCloseAction(closeAction);
                return;
            }

            PopupOptions options;
            switch (result)
            {
                case SyncResult.Success:
                    _popupCreator.ShowToast(new ToastOptions(TextSource.GetText("toast_uploadsuccessfull"), ToastOptions.ShowDuration.Short));
                    await TryInvokeCloseAction(closeAction);
                    break;

                case SyncResult.Error:
                    // The close action is the popup's confirm callback, so the view stays open
                    // until the user dismisses the message.
                    options = new PopupOptions(TextSource.GetText("mainsettings_refresh"), TextSource.GetText("toast_uploadnotsuccessfull"), TextSource.GetText("dialog_ok"), null, async () =>
                        {
                            await TryInvokeCloseAction(closeAction);
                        }, null);
                    _popupCreator.ShowSimplePopup(options);
                    break;

                default:
                    await TryInvokeCloseAction(closeAction);
                    break;
            }
        }

        /// <summary>
        /// A null closeAction closes this view model through the overridable CloseView. Otherwise
        /// only the caller's action runs, and it decides whether anything closes.
        /// </summary>
        private async Task TryInvokeCloseAction(System.Action closeAction)
        {
            if (closeAction == null)
            {
                await CloseView();
            }
            else
            {
                closeAction();
            }
        }

        protected void HandleUnauthorizedException()
        {
            // Confirming the popup calls NavigateToLogin, which clears the back stack so the user
            // cannot return to screens that failed authorization.
            var options = new PopupOptions(TextSource.GetText("toast_error"), TextSource.GetText("dialog_reloginFailed"), null, null, NavigateToLogin, null);
            _popupCreator.ShowSimplePopup(options);
        }

        private void NavigateToLogin()
        {
            ClearTopAndShowViewModel<LoginViewModel>();
        }

        /// <summary>
        /// Virtual so subclasses can change what the default close path of HandleSyncResult does.
        /// </summary>
        public virtual async Task CloseView()
        {
            await Close();
        }
    }
}
