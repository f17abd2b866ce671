/*
 * Provides the common MvvmCross view model base. It loads translations once per process, builds
 * shared dialog texts, wraps the messenger and flag-based navigation, and saves the current staff
 * and client across state save and restore. Initialize must run first: it loads the language, then
 * builds the dialogs from the loaded texts, then copies the current client from the data service.
 * The navigation service and messenger are resolved from the IoC container on each use rather than
 * kept in fields. The generic subclass adds a close that returns a result and cancels a pending
 * completion source on finish.
 */
using System.Threading.Tasks;
using Prinonor.MvvmCross.Plugins.Locale;
using Prinonor.MvvmCross.Plugins.Localisation;
using Prinonor.MvvmCross.Plugins.Popup;
using MvvmCross;
using MvvmCross.Core;
using MvvmCross.Localization;
using MvvmCross.Navigation;
using MvvmCross.Plugin.JsonLocalization;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using Newtonsoft.Json;
using PeltaVex.Core.Models;
using PeltaVex.Core.Navigation;
using PeltaVex.Core.Services;
using Client = PeltaVex.Core.Models.Client;

namespace PeltaVex.Core.ViewModels
{
    public class BaseViewModel<TParameter, TResult> : BaseViewModel<TParameter>, IMvxViewModel<TParameter, TResult>
        where TResult : class
    {
        public BaseViewModel(IProvideDataService provideDataService, ITallevioCrashlyticsService tallevioCrashlyticsService)
            : base(provideDataService, tallevioCrashlyticsService)
        {
        }

        /// <summary>
        /// Cancelled by ViewDestroy under the same finishing and still-pending conditions as in the
        /// uploadable variant.
        /// </summary>
        public TaskCompletionSource<object> CloseCompletionSource { get; set; }

        protected async Task<bool> Close(TResult result)
        {
            return await NavigationService.Close(this, result);
        }

        public override Task<bool> Close()
        {
            return base.Close();
        }

        public override void ViewDestroy(bool viewFinishing = true)
        {
            if (viewFinishing && CloseCompletionSource != null && !CloseCompletionSource.Task.IsCompleted && !CloseCompletionSource.Task.IsFaulted)
            {
                this.CloseCompletionSource?.TrySetCanceled();
            }

            base.ViewDestroy(viewFinishing);
        }
    }

    public class BaseViewModel : MvxViewModel
    {
        /// <summary>
        /// Day and month as two digits and the year as four, separated by dots.
        /// </summary>
        protected const string DatePattern = "dd.MM.yyyy";
        protected const string InfoServerUrl = "https://distribution.example:13999/index.php?backendurl&id=";
        /// <summary>
        /// These dialog option sets stay null until PrepareDialogs runs from Initialize.
        /// </summary>
        protected DialogOptions ConfigDialogOptions;
        protected DialogOptions LoadDialogOptions;
        protected DialogOptions CheckDialogOptions;
        protected DialogOptions UpLoadDialogOptions;
        protected DialogOptions ProgressDialogOptions;

        /// <summary>
        /// Static, so the first view model to initialize loads the translation resources and every
        /// later one skips that step.
        /// </summary>
        private static bool _languageInitialized;
        private Client _currentClient;
        private IMvxLanguageBinder _textSource;
        public IProvideDataService ProvideDataServiceInstance { get; set; }
        internal ITallevioCrashlyticsService CrashLogger { get; set; }

        /// <summary>
        /// SetProperty raises a change notification only when the new value differs.
        /// </summary>
        public Client CurrentClient
        {
            get => _currentClient;
            protected set => SetProperty(ref _currentClient, value);
        }

        public BaseViewModel(IProvideDataService provideDataService, ITallevioCrashlyticsService tallevioCrashlyticsService)
        {
            ProvideDataServiceInstance = provideDataService;
            CrashLogger = tallevioCrashlyticsService;
        }

        public override async Task Initialize()
        {
            await base.Initialize();
            UpdateTranslationLanguage();
            PrepareDialogs();
            // A snapshot: later changes to the data service's CurrentClient do not reach this
            // property unless it is set again.
            CurrentClient = ProvideDataServiceInstance.CurrentClient;
        }

        protected override void SaveStateToBundle(IMvxBundle bundle)
        {
            base.SaveStateToBundle(bundle);

            // nameof gives the keys "CurrentStaff" and "CurrentClient", the same ones
            // ReloadFromBundle reads. The values live on the shared data service, so restoring
            // them there fills it for every screen.
            TryAddDataToBundle(bundle, nameof(ProvideDataServiceInstance.CurrentStaff), JsonConvert.SerializeObject(ProvideDataServiceInstance.CurrentStaff));
            TryAddDataToBundle(bundle, nameof(ProvideDataServiceInstance.CurrentClient), JsonConvert.SerializeObject(ProvideDataServiceInstance.CurrentClient));
        }

        /// <summary>
        /// Inserts the key or overwrites it, so a key already in the bundle does not make Add
        /// throw.
        /// </summary>
        private void TryAddDataToBundle(IMvxBundle bundle, string key, string value)
        {
            if (!bundle.Data.ContainsKey(key))
            {
                bundle.Data.Add(key, value);
            }
            else
            {
                bundle.Data[key] = value;
            }
        }

        protected override void ReloadFromBundle(IMvxBundle state)
        {
            base.ReloadFromBundle(state);

            string serializedCurrentStaff = null;
            // SafeGetData is null-checked on each call; a missing bundle or key leaves the
            // service's current value untouched.
            state.SafeGetData()?.TryGetValue(nameof(ProvideDataServiceInstance.CurrentStaff), out serializedCurrentStaff);

            if (serializedCurrentStaff != null)
            {
                var restoredCurrentStaff = JsonConvert.DeserializeObject<Staff>(serializedCurrentStaff);
                ProvideDataServiceInstance.CurrentStaff = restoredCurrentStaff;
            }

            string serializedCurrentClient = null;
            state.SafeGetData()?.TryGetValue(nameof(ProvideDataServiceInstance.CurrentClient), out serializedCurrentClient);

            if (serializedCurrentClient != null)
            {
                var restoredCurrentClient = JsonConvert.DeserializeObject<Client>(serializedCurrentClient);
                ProvideDataServiceInstance.CurrentClient = restoredCurrentClient;
            }
        }

        /// <summary>
        /// Resolved on every access, so repeated use inside one method performs repeated container
        /// lookups.
        /// </summary>
        public IMvxNavigationService NavigationService => Mvx.IoCProvider.Resolve<IMvxNavigationService>();

        private void UpdateTranslationLanguage()
        {
            if (!_languageInitialized)
            {
                // The locale's language tag selects which translation resources are loaded.
                Mvx.IoCProvider.Resolve<IMvxTextProviderBuilder>().LoadResources(Mvx.IoCProvider.Resolve<ILocale>().GetLanguageTag());
                _languageInitialized = true;
            }
        }

        // standard name for a text source within MvvmCross is "TextSource"
        // This "TextSource" binding is used as the source for all [MvxLanguageBind("...")]
        // See https://www.mvvmcross.com/documentation/fundamentals/accessing-text
        public IMvxLanguageBinder TextSource => _textSource ?? (_textSource = new EventedLanguageBinder(RaiseTextSourceChanged, "Prinonor", "Translations"));

        /// <summary>
        /// The language binder created in TextSource calls this when texts change.
        /// </summary>
        protected virtual void RaiseTextSourceChanged(object sender)
        {
            // Do nothing - simply here to allow overrides to tell their InPC.
        }

        private IMvxMessenger MvxMessenger => Mvx.IoCProvider.Resolve<IMvxMessenger>();

        /// <summary>
        /// The caller must keep the returned token, since disposing it ends the subscription;
        /// MvvmCross messenger subscriptions are weakly held by default.
        /// </summary>
        protected MvxSubscriptionToken Subscribe<TMessage>(System.Action<TMessage> action) where TMessage : MvxMessage
        {
            return MvxMessenger.Subscribe(action);
        }

        /// <summary>
        /// Disposing the old token first keeps at most one live subscription per token field; ref
        /// lets the caller's field take the new token, and a null token simply subscribes.
        /// </summary>
        protected void SubscribeSingle<TMessage>(System.Action<TMessage> action, ref MvxSubscriptionToken token) where TMessage : MvxMessage
        {
            token?.Dispose();
            token = MvxMessenger.Subscribe(action);
        }

        protected void Unsubscribe<TMessage>(MvxSubscriptionToken id) where TMessage : MvxMessage
        {
            MvxMessenger.Unsubscribe<TMessage>(id);
        }

        protected void FireMessage(MvxMessage message)
        {
            Mvx.IoCProvider.Resolve<IMvxMessenger>().Publish(message);
        }

        protected void ClearTopAndShowViewModel<TViewModel>() where TViewModel : IMvxViewModel
        {
            // The flag string travels in the presentation bundle for the platform presenter to act
            // on.
            ShowViewModelWithPresentationFlag<TViewModel>("__CLEAR_TOP__");
        }

        protected void ClearTaskAndShowViewModel<TViewModel>() where TViewModel : IMvxViewModel
        {
            ShowViewModelWithPresentationFlag<TViewModel>("__NEW_TASK__");
        }

        private void ShowViewModelWithPresentationFlag<TViewModel>(string flag) where TViewModel : IMvxViewModel
        {
            // The returned navigation task is not awaited, so this returns before navigation
            // completes.
            NavigationService.Navigate<TViewModel>(PresentationBundleFlag.BundleWithFlag(flag));
        }

        protected void ClearTopAndShowViewModel<TViewModel, TParam>(TParam parameterValuesObject) where TViewModel : IMvxViewModel<TParam>
        {
            ShowViewModelWithPresentationFlag<TViewModel, TParam>("__CLEAR_TOP__", parameterValuesObject);
        }

        protected void ClearTaskAndShowViewModel<TViewModel, TParam>(TParam parameterValuesObject) where TViewModel : IMvxViewModel<TParam>
        {
            ShowViewModelWithPresentationFlag<TViewModel, TParam>("__NEW_TASK__", parameterValuesObject);
        }

        private void ShowViewModelWithPresentationFlag<TViewModel, TParam>(string flag, TParam parameterValuesObject) where TViewModel : IMvxViewModel<TParam>
        {
            NavigationService.Navigate<TViewModel, TParam>(parameterValuesObject, PresentationBundleFlag.BundleWithFlag(flag));
        }

        /// <summary>
        /// Must run after the translation resources are loaded, as Initialize ensures, or GetText
        /// would not find the loaded texts.
        /// </summary>
        protected void PrepareDialogs()
        {
            ConfigDialogOptions = new DialogOptions
            {
                Title = TextSource.GetText("dialog_configtitle"),
                Message = TextSource.GetText("dialog_configmessage"),
                OkText = TextSource.GetText("dialog_ok"),
                CancelText = TextSource.GetText("dialog_cancel"),
                FailureText = TextSource.GetText("dialog_configfailure"),
            };

            LoadDialogOptions = new DialogOptions
            {
                Title = TextSource.GetText("dialog_loadingtitle"),
                Message = TextSource.GetText("dialog_loadingmessage")
            };

            CheckDialogOptions = new DialogOptions()
            {
                Title = TextSource.GetText("dialog_loadingtitle"),
                Message = TextSource.GetText("dialog_checkingmessage"),
            };

            UpLoadDialogOptions = new DialogOptions
            {
                Title = TextSource.GetText("dialog_loadingtitle"),
                Message = TextSource.GetText("dialog_uploadingmessage")
            };

            // The progress dialog has a message but no title.
            ProgressDialogOptions = new DialogOptions()
            {
                Message = TextSource.GetText("dialog_progressmessage")
            };
        }

        /// <summary>
        /// Virtual so the generic subclasses can override it; the returned bool comes straight from
        /// the navigation service.
        /// </summary>
        public virtual async Task<bool> Close()
        {
            return await NavigationService.Close(this);
        }
    }
}
