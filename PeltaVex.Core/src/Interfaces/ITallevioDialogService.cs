/*
 * Extends the base dialog service with app-specific popups and toasts: loading, migration and
 * activity indicators, password, reset-password, signature, attachment and image popups, progress
 * popups, and timespan or service-unit dialogs. Display and dialog methods return typed result
 * objects that callers await. The progress popup is opened asynchronously and then updated through
 * synchronous calls.
 */
using System.Threading.Tasks;
using PeltaVex.Core.Models;
using PeltaVex.Core.Models.DataBase;
using PeltaVex.Infrastructure.Interfaces;
using PeltaVex.Infrastructure.Models.Popup;

namespace PeltaVex.Core.Interfaces;
public interface ITallevioDialogService : IBaseDialogService
{
    Task ShowNotImplementedToast();
    Task ShowLicenseExceededMessage();
    /// <summary>
    /// By default this hides the current popup first, and passing false leaves it open.
    /// </summary>
    Task ShowLoadingPopup(string message = null, bool hideCurrentPopup = true);
    Task ShowMigrationPopup(bool hideCurrentPopup = true);
    Task ShowActivityPopup(bool animate = true);
    /// <summary>
    /// Pairs with ShowActivityPopup, and both animate unless false is passed.
    /// </summary>
    Task HideActivityPopup(bool animate = true);
    Task<string> DisplayPasswordPopup(PasswordPopupOptions options);
    Task<ResetPasswordPopupResult> DisplayResetPasswordPopup(ResetPasswordPopupOptions options);
    Task<SignaturePadPopupResult> DisplaySignaturePadPopup(SignaturePadPopupOptions options);
    /// <summary>
    /// Returns the options type itself rather than a separate result type.
    /// </summary>
    Task<AttachmentsGalleryPopupOptions> DisplayAttachmentsGalleryPopup(AttachmentsGalleryPopupOptions options);
    Task DisplaySimpleImageViewerPopup(byte[] imageData);
    Task ShowProgressPopup(ProgressPopupInfo uploadingProgressInfo);
    /// <summary>
    /// Synchronous, so progress can be updated without awaiting once ShowProgressPopup has run.
    /// </summary>
    void UpdateProgressPopup(ProgressPopupInfo uploadingProgressInfo);
    void IncreaseValuePopup();
    /// <summary>
    /// A localisation id of 0 is the default when none is given.
    /// </summary>
    Task ShowWoundLocalisationPopup(int localisationId = 0);
    Task ShowProgressListPopup(ProgressListPopupOptions options);

    Task<OperationsTimespanPopupResult> ShowOperationsTimespanDialog(OperationsTimespanPopupOptions options);
    Task<ServiceTimespanPopupResult> ShowPlannedServiceTimespanDialog(PlannedServiceTimespanPopupOptions options);
    Task<ServiceTimespanPopupResult> ShowServiceTimespanDialog(ServiceTimespanPopupOptions options);
    Task<ServiceUnitPopupResult> ShowServiceUnitDialog(ServiceUnitPopupOptions options);

    Task ShowToast(string message);
    Task ShowBatterySettingsPopup();
    Task ShowUnknownErrorToast();
    /// <summary>
    /// Generic, so the result type must match what the open popup's caller awaits.
    /// </summary>
    Task ClosePopup<TResult>(TResult result);
}
