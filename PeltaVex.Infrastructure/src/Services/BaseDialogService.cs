/*
 * Shows toasts, alerts, prompts and action sheets on whichever page is on top. It prefers the
 * topmost Mopups popup and otherwise unwraps the app's main page through GetCurrentPage. Toasts,
 * action sheets and confirms are dispatched to the main thread. The action sheet and confirm
 * return their answers through a TaskCompletionSource, so callers on any thread can await the
 * user's choice. DisplayPrompt and DisplaySimpleAlert call the page directly, and HideCurrentPopup
 * pops the top popup when one is open.
 */
using System.Collections.Concurrent;
using System.Threading;
using Mopups.Interfaces;
using Mopups.Pages;
using Mopups.Services;
using CommunityToolkit.Maui.Alerts;
using CommunityToolkit.Maui.Core;
using PeltaVex.Infrastructure.Interfaces;
using PeltaVex.Infrastructure.Localization;
using PeltaVex.Infrastructure.Settings;
using Constants = PeltaVex.Infrastructure.Settings.Constants;

namespace PeltaVex.Infrastructure.Services;

public class BaseDialogService : BaseService, IBaseDialogService
{
    public BaseDialogService(ITallevioCrashlyticsService tallevioCrashlyticsService) : base(tallevioCrashlyticsService)
    {
    }
    
    protected Task ShowToast(string message, ToastDuration duration)
    {
        // The toast is only scheduled here; the returned task completes at once, before the toast
        // appears.
        MainThread.BeginInvokeOnMainThread(async () =>
        {
            var cts = new CancellationTokenSource();
            
            const int textSize = 14;
            var toast = Toast.Make(message, duration, textSize);
            await toast.Show(cts.Token);
        });
        return Task.CompletedTask;
    }

    public async Task<string> DisplayActionSheet(string title, string cancel, string destruction, params string[] buttons)
    {
        // The dialog must run on the UI thread, so the answer is carried back through this source,
        // and awaiting its task resumes the caller once the user picks an option.
        TaskCompletionSource<string> tcs = new TaskCompletionSource<string>();

        MainThread.BeginInvokeOnMainThread(async () =>
        {
            // An open popup is preferred, so the sheet is raised from the popup the user is
            // looking at rather than from the page beneath it.
            var currentPage = MopupService.Instance.PopupStack.LastOrDefault()?? GetCurrentPage();
            var answer = await currentPage.DisplayActionSheet(title, cancel, destruction, buttons);
            tcs.SetResult(answer);
        });

        return await tcs.Task;
    }
    
    public async Task<bool> DisplayConfirm(string title, string message, string accept, string cancel)
    {
        TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();
        try
        {
            MainThread.BeginInvokeOnMainThread(async () =>
            {
                var currentPage = MopupService.Instance.PopupStack.LastOrDefault() ?? GetCurrentPage();
                var answer = await currentPage.DisplayAlert(title, message, accept, cancel);
                    tcs.SetResult(answer);
            });
        }
        catch (Exception ex)
        {
            Log.LogException("BaseDialogService.DisplayConfirm", ex);
            tcs.SetResult(false);

        }
        return await tcs.Task;
    }

    public async Task<string> DisplayPrompt(string title, string message, string accept, string cancel,
        string initialValue = "", Keyboard keyboard = null)
    {
        // There is no main-thread dispatch here, so the page call runs on whatever thread invokes
        // this method.
        var currentPage = MopupService.Instance.PopupStack.LastOrDefault() ?? GetCurrentPage();
        return await currentPage.DisplayPromptAsync(title, message, accept, cancel, keyboard: keyboard, initialValue: initialValue);
    }

    public async Task DisplaySimpleAlert(string title, string message, string cancel)
    {
        var currentPage = MopupService.Instance.PopupStack.LastOrDefault() ?? GetCurrentPage();
        await currentPage.DisplayAlert(title, message, cancel);
    }

    public async Task HideCurrentPopup(bool animate = true)
    {
        // With no popup open this does nothing; errors while popping are written to the console
        // and not rethrown.
        if (MopupService.Instance.PopupStack.Count > 0)
        {
            try
            {
                await MopupService.Instance.PopAsync(animate);
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
        }
    }

    /// <summary>
    /// Unwraps a single level: a Shell, NavigationPage or TabbedPage yields its current page, and
    /// anything else is returned as is, so a NavigationPage inside a tab comes back as the
    /// NavigationPage itself.
    /// </summary>
    private static Page GetCurrentPage()
    {
        var currentPage = Application.Current.MainPage;

        if (currentPage is Shell shell)
        {
            return shell.CurrentPage;
        }

        if (currentPage is NavigationPage navPage)
        {
            return navPage.CurrentPage;
        }

        if (currentPage is TabbedPage tabPage)
        {
            return tabPage.CurrentPage;
        }

        return currentPage;
    }
}
