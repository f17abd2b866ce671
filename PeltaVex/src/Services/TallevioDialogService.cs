/*
 * Shows and tracks the app's modal popups through two mechanisms. Result-returning dialogs go
 * through the CommunityToolkit popup API on the first window's page, and a null outcome is turned
 * into an empty string or a fresh result object. Other popups are pushed onto the Mopups stack
 * through ShowMopup, which skips a page whose runtime type is already stacked. Two fields hold the
 * live activity and progress popups, so show, update and hide calls made later reach the same
 * instance. TallevioPopupOptions gives every toolkit dialog the same non-dismissable, rounded
 * look.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using CommunityToolkit.Maui;
using CommunityToolkit.Maui.Core;
using CommunityToolkit.Maui.Extensions;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Graphics;
using Mopups.Pages;
using Mopups.Services;
using PeltaVex.Core.Interfaces;
using PeltaVex.Core.Localization;
using PeltaVex.Core.Models.Parameters;
using PeltaVex.Core.Models.Parameters.Navigation;
using PeltaVex.Popups;
using PeltaVex.Infrastructure.Interfaces;
using PeltaVex.Infrastructure.Models.Popup;
using PeltaVex.Infrastructure.Services;
using Colors = Microsoft.Maui.Graphics.Colors;


namespace PeltaVex.Services;

/// <summary>
/// Extends the shared dialog base with app-specific popups; logging goes through the base's Log,
/// which is built from the crash reporting service passed to the constructor.
/// </summary>
public class TallevioDialogService : BaseDialogService, ITallevioDialogService
{
    /// <summary>
    /// Most recently created progress popup; the update and increase calls act on it and do nothing
    /// while it is still null.
    /// </summary>
    private ProgressPopup _progressPopup;
    /// <summary>
    /// Non-null while an activity popup is believed to be showing; ShowActivityPopup creates one
    /// only when this is null.
    /// </summary>
    private ActivityPopup _currentActivityPopup;

    public TallevioDialogService(ITallevioCrashlyticsService tallevioCrashlyticsService) : base(tallevioCrashlyticsService)
    {
    }

    public new async Task HideActivityPopup(bool animate = true)
    {
        // With no tracked activity popup this is a no-op, so it never hides some other popup by
        // mistake.
        if (_currentActivityPopup != null)
        {
            await base.HideCurrentPopup(animate);
            _currentActivityPopup = null;
        }
    }

    #region ITallevioDialogService Implementation

    public async Task<string> DisplayPasswordPopup(PasswordPopupOptions options)
    {
        var popup = new PasswordPopup(options);
        var result = await ShowPopup<string>(popup);
        // ShowPopup yields default when there is no application or page, so callers get an empty
        // string rather than null in that case too.
        return result ?? string.Empty;
    }

    public async Task<ResetPasswordPopupResult> DisplayResetPasswordPopup(ResetPasswordPopupOptions options)
    {
        var popup = new ResetPasswordPopup(options);
        var result = await ShowPopup<ResetPasswordPopupResult>(popup);
        return result ?? new ResetPasswordPopupResult();
    }

    public async Task<SignaturePadPopupResult> DisplaySignaturePadPopup(SignaturePadPopupOptions options)
    {
        // The returned task finishes only when the popup invokes the callback; TrySetResult
        // ignores any later calls after the first.
        var tcs = new TaskCompletionSource<SignaturePadPopupResult>();

        try
        {
            var signaturePadPopup = new SignaturePadPopup(options,
                result => tcs.TrySetResult(result));
            // A false result means the page is not on the stack (a same-typed popup was already
            // there, or the push failed), so the awaiting caller gets an InvalidOperationException
            // instead of waiting forever.
            if (!await ShowMopup(signaturePadPopup))
                tcs.TrySetException(new InvalidOperationException("Popup could not be shown."));
        }
        catch (Exception e)
        {
            Console.WriteLine(e);
            throw;
        }


        return await tcs.Task;
    }

    public async Task ShowLoadingPopup(string? message = null, bool hideCurrentPopup = true)
    {
        if (hideCurrentPopup)
        {
            // Dropping the reference when the activity popup is the top entry lets a later
            // ShowActivityPopup create a new one; otherwise the non-null field would make it skip
            // showing.
            if (_currentActivityPopup != null && MopupService.Instance.PopupStack.LastOrDefault() == _currentActivityPopup)
                _currentActivityPopup = null;
            await HideCurrentPopup();
        }
        await ShowMopup(new LoadingPopup(message));
    }

    public async Task ShowMigrationPopup(bool hideCurrentPopup = true)
    {
        if (hideCurrentPopup) await HideCurrentPopup();
        await ShowMopup(new MigrationPopup());
    }

    public async Task ShowBatterySettingsPopup()
    {
        await ShowMopup(new BatterySettingsPopup());
    }

    public async Task ShowActivityPopup(bool animate = true)
    {
        if (_currentActivityPopup == null)
        {
            _currentActivityPopup = new ActivityPopup();
            // Resetting on failure lets the next call try again, e.g. when an ActivityPopup
            // instance was already on the stack and this push was skipped.
            if (!await ShowMopup(_currentActivityPopup, animate))
                _currentActivityPopup = null;
        }
    }

    public async Task ShowProgressPopup(ProgressPopupInfo progressPopupInfo)
    {
        // Replaced on every call, so updates target the newest instance even if an older progress
        // popup is still open.
        _progressPopup = new ProgressPopup(progressPopupInfo);
        await ShowMopup(_progressPopup);
    }

    public void UpdateProgressPopup(ProgressPopupInfo progressPopupInfo)
    {
        _progressPopup?.UpdateProgress(progressPopupInfo);
    }

    public void IncreaseValuePopup()
    {
        _progressPopup?.IncreaseProgress();
    }

    public async Task ShowWoundLocalisationPopup(int localisationId = 0)
    {
        await ShowMopup(new LocalisationOverviewPopup(localisationId));
    }

    public async Task ShowProgressListPopup(ProgressListPopupOptions options)
    {
        await ShowMopup(new ProgressListPopup(options));
    }

    public async Task<WoundDocumentationPopupResult> ShowWoundDocumentationCopyPopup(
        WoundDocumentationPopupOptions options)
    {
        var popup = new WoundDocumentationPopup(options);
        var result = await ShowPopup<WoundDocumentationPopupResult>(popup);
        return result ?? new WoundDocumentationPopupResult();
    }

    public async Task<ServiceTimespanPopupResult> ShowServiceTimespanDialog(ServiceTimespanPopupOptions options)
    {
        var popup = new ServiceTimespanPopup(options);
        var result = await ShowPopup<ServiceTimespanPopupResult>(popup);
        return result ?? new ServiceTimespanPopupResult();
    }

    public async Task<OperationsTimespanPopupResult> ShowOperationsTimespanDialog(
        OperationsTimespanPopupOptions options)
    {
        var popup = new OperationsTimespanPopup(options);
        var result = await ShowPopup<OperationsTimespanPopupResult>(popup);
        return result ?? new OperationsTimespanPopupResult();
    }

    public async Task<ServiceTimespanPopupResult> ShowPlannedServiceTimespanDialog(
        PlannedServiceTimespanPopupOptions options)
    {
        var popup = new PlannedServiceTimespanPopup(options);
        var result = await ShowPopup<ServiceTimespanPopupResult>(popup);
        return result ?? new ServiceTimespanPopupResult();
    }

    public async Task<ServiceUnitPopupResult> ShowServiceUnitDialog(ServiceUnitPopupOptions options)
    {
        var popup = new ServiceUnitPopup(options);
        var result = await ShowPopup<ServiceUnitPopupResult>(popup);
        return result ?? new ServiceUnitPopupResult();
    }

    public async Task<MedicationListPopupResult> ShowMedicationListDialog(MedicationListParameter param)
    {
        var popup = new MedicationListPopup(param);
        var result = await ShowPopup<MedicationListPopupResult>(popup);
        return result ?? new MedicationListPopupResult();
    }

    public async Task<AttachmentsGalleryPopupOptions> DisplayAttachmentsGalleryPopup(AttachmentsGalleryPopupOptions options)
    {
        var tcs = new TaskCompletionSource<AttachmentsGalleryPopupOptions>();

        try
        {
            // SetResult, unlike TrySetResult, throws if the popup reports a result twice. If
            // showing fails, the exception is logged and passed on through the awaited task.
            var galleryPopup = new AttachmentsGalleryPopup(options, tcs.SetResult);
            // Same contract as the signature pad: a skipped or failed push faults the task.
            if (!await ShowMopup(galleryPopup))
                tcs.TrySetException(new InvalidOperationException("Popup could not be shown."));
        }
        catch (Exception ex)
        {
            this.Log.LogException(ex);
            tcs.TrySetException(ex);
        }

        return await tcs.Task;
    }

    public async Task DisplaySimpleImageViewerPopup(byte[] imageData)
    {
        try
        {
            var imageViewerPopup = new SimpleImageViewerPopup(imageData);
            // The bool from ShowMopup is ignored; a duplicate viewer is silently not shown.
            await ShowMopup(imageViewerPopup);
        }
        catch (Exception ex)
        {
            this.Log.LogException("TallevioDialogService.DisplaySimpleImageViewerPopup", ex);
            // Errors are logged and swallowed, so callers never see an exception from here.
            Console.WriteLine($"DisplaySimpleImageViewerPopup error: {ex}");
        }
    }

    public async Task ShowNotImplementedToast()
    {
        await ShowToast(AppResources.feature_not_implemented);
    }

    public async Task ShowLicenseExceededMessage()
    {
        await DisplaySimpleAlert(AppResources.licenses_exceeded_title, AppResources.licenses_exceeded_message,
            AppResources.dialog_ok);
    }

    /// <summary>
    /// Hides the base overload: the duration is always short and any failure is only logged.
    /// </summary>
    public new async Task ShowToast(string message)
    {
        try
        {
            await base.ShowToast(message, ToastDuration.Short);
        }
        catch (Exception e)
        {
            this.Log.LogException("TallevioDialogService.ShowToast", e);
        }
    }

    public async Task ShowUnknownErrorToast()
    {
        try
        {
            await ShowToast(AppResources.toast_unknownerror);
        }
        catch (Exception e)
        {
            Console.WriteLine(e);
            throw;
        }
    }

    /// <summary>
    /// Zeigt ein Popup-View und wartet auf dessen Ergebnis
    /// für Mopups ohne IPopupResult
    /// </summary>
    /// <typeparam name="TResult">Typ des Rückgabewerts vom Popup</typeparam>
    /// <param name="view">Zu zeigendes Popup-View</param>
    /// <returns>Rückgabewert des Popups</returns>
    private async Task<TResult> ShowPopup<TResult>(View view)
    {
        if (Application.Current == null)
        {
            return default;
        }
        
        // Only the first window's page is used to host the popup.
        var page = Application.Current.Windows[0].Page;
        if (page != null)
        {
            Log.LogMessage($"dialog_service_show_mopup_async :  {view.GetType().Name}");
            // A fresh TallevioPopupOptions per call applies the common overlay and shape; the
            // awaited result's Result property is returned as is, so it may be null.
            var result = await page.ShowPopupAsync<TResult>(view, new TallevioPopupOptions());
            return result.Result;
        }

        return default;
    }

    public async Task ClosePopup<TResult>(TResult result)
    {
        if (Application.Current == null)
        {
            return;
        }

        var page = Application.Current.Windows[0].Page;
        if (page != null)
        {
            // Uses the same log key as the show path; a null result logs an empty type name.
            Log.LogMessage($"dialog_service_show_mopup_async :  {result?.GetType().Name}");
            try
            {
                // Closes the popup hosted on the first window's page with the given result, which
                // the pending ShowPopup call then receives; failures are logged, not rethrown.
                await page.ClosePopupAsync(result);
            }
            catch (Exception e)
            {
                this.Log.LogException("TallevioDialogService.ClosePopup", e);
            }
        }
    }

    /// <summary>
    /// True when the page is on the Mopups stack afterwards, false when the push was skipped or
    /// failed.
    /// </summary>
    private async Task<bool> ShowMopup(PopupPage page, bool animate = true)
    {
        // Deduplication is by runtime type, not instance: with a LoadingPopup already stacked, a
        // second LoadingPopup is not pushed.
        if (MopupService.Instance.PopupStack.All(x => x.GetType() != page.GetType()))
        {
            Log.LogMessage($"dialog_service_show_mopup : {page.GetType().Name}");
            try
            {
                await MopupService.Instance.PushAsync(page, animate);
            }
            catch (Exception e)
            {
                this.Log.LogException("TallevioDialogService.ShowMopup", e);
                Console.WriteLine(e);
            }
        }

        // Checks this exact instance, so a skipped duplicate returns false even though a popup of
        // that type is visible.
        return MopupService.Instance.PopupStack.Contains(page);
    }

    #endregion
}

public class TallevioPopupOptions : PopupOptions
{
    public TallevioPopupOptions()
    {
        // Dialogs close only through their own controls, so a tap outside cannot end the dialog
        // without its result.
        this.CanBeDismissedByTappingOutsideOfPopup = false;
        // Black at 30% opacity dims the page behind the dialog.
        this.PageOverlayColor = Colors.Black.WithAlpha(0.3f);
        // Rounded 5-unit corners on all sides with no visible border, since the stroke is
        // zero-width and transparent.
        this.Shape = new RoundRectangle
        {
            CornerRadius = new CornerRadius(5, 5, 5, 5),
            StrokeThickness = 0,
            Stroke = Colors.Transparent
        };
    }
}
