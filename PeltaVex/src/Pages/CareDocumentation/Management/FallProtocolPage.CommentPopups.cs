/*
 * Code-behind handlers for a fall protocol page that route button clicks and taps to the page's
 * view model and to comment input popups. Save and close are passed straight to the view model.
 * Four comment fields (relatives informed, witnesses, Ext2 and Ext3) each have a Tapped and a
 * Clicked handler. Tapped requires edit permission and opens an empty popup only while the field
 * is still null. Clicked always opens the popup with the current text and lets the user edit only
 * when CanEdit is true. Every popup callback writes back through vm.CurrentFallProtocol.
 */
using CommunityToolkit.Maui.Alerts;
using CommunityToolkit.Maui.Core;
using PeltaVex.Core.Models.DataBase;
using PeltaVex.Core.Resources.Localization;
using PeltaVex.Core.ViewModels;
using PeltaVex.Core.ViewModels.CareDocumentation.Management;
using PeltaVex.Pages.Base;

namespace PeltaVex.Pages.CareDocumentation.Management;

public partial class FallProtocolPage : TallevioContentPage
{
    /// <summary>
    /// Each access calls ViewModel&lt;FallProtocolViewModel&gt;() again rather than reading a
    /// stored field.
    /// </summary>
    private FallProtocolViewModel vm => ViewModel<FallProtocolViewModel>();

    private async void OnSaveClicked(object? sender, EventArgs e)
    {
        await vm.SaveAsync();
    }

    private async void OnCloseClicked(object? sender, EventArgs e)
    {
        await vm.CloseEditAsync();
    }

    /// <summary>
    /// Without edit permission the user gets a toast and no popup, unlike the Clicked handler,
    /// which still opens a popup in read-only mode.
    /// </summary>
    private async void OnRelativesInformTimeTapped(object? sender, EventArgs e)
    {
        if (!vm.CanEdit)
        {
            var toast = Toast.Make(AppResources.FallProtocolErrorNoPermissionForEdit, ToastDuration.Short,textSize: 14);
            await toast.Show();
            return;
        }

        // The popup opens only while the comment is null. After any callback stores a value (at
        // least string.Empty), later taps do nothing, and the Clicked handler becomes the way to
        // see or change the text.
        if (vm.CurrentFallProtocol?.RelativesInformComment == null)
        {
            await ShowInputPopup("Bemerkung eintragen", "Bemerkung", string.Empty, (result) => {
                // CurrentFallProtocol is read again when the popup returns, not captured earlier,
                // so a protocol cleared in the meantime is skipped instead of causing a null
                // dereference.
                if (vm.CurrentFallProtocol != null) {
                    // A null result is stored as string.Empty. That keeps the field non-null,
                    // which stops the Tapped handler from opening the popup again.
                    vm.CurrentFallProtocol.RelativesInformComment = result ?? string.Empty;
                }
            }, true, FallProtocol.MaxCommentLength);
        }
    }

    private async void OnRelativesInformTimeClicked(object? sender, EventArgs e)
    {
        // The existing comment is prefilled (empty if the protocol or comment is null), and
        // vm.CanEdit is passed as the editable flag. Users without permission can read the text
        // but not change it.
        await ShowInputPopup("Bemerkung eintragen", "Bemerkung", 
            vm.CurrentFallProtocol?.RelativesInformComment ?? string.Empty,
            (result) => {
                if (vm.CurrentFallProtocol != null) {
                    vm.CurrentFallProtocol.RelativesInformComment = result ?? string.Empty;
                }
            }, vm.CanEdit, FallProtocol.MaxCommentLength);
    }

    /// <summary>
    /// Same permission check and first-entry rule as the relatives handler, applied to
    /// WitnessesComment.
    /// </summary>
    private async void OnWitnessesTimeTapped(object? sender, EventArgs e)
    {
        if (!vm.CanEdit)
        {
            var toast = Toast.Make(AppResources.FallProtocolErrorNoPermissionForEdit, ToastDuration.Short, textSize: 14);
            await toast.Show();
            return;
        }

        if (vm.CurrentFallProtocol?.WitnessesComment == null)
        {
            await ShowInputPopup("Bemerkung eintragen", "Bemerkung", string.Empty, (result) => {
                if (vm.CurrentFallProtocol != null) {
                    vm.CurrentFallProtocol.WitnessesComment = result ?? string.Empty;
                }
            }, true, FallProtocol.MaxCommentLength);
        }
    }

    private async void OnWitnessesTimeClicked(object? sender, EventArgs e)
    {
        await ShowInputPopup("Bemerkung eintragen", "Bemerkung", 
            vm.CurrentFallProtocol?.WitnessesComment ?? string.Empty,
            (result) => {
                if (vm.CurrentFallProtocol != null) {
                    vm.CurrentFallProtocol.WitnessesComment = result ?? string.Empty;
                }
            }, vm.CanEdit, FallProtocol.MaxCommentLength);
    }

    /// <summary>
    /// Same first-entry flow, here for the Ext2 field.
    /// </summary>
    private async void OnEmergencyDoctorArrivalTimeTapped(object? sender, EventArgs e)
    {
        if (!vm.CanEdit)
        {
            var toast = Toast.Make(AppResources.FallProtocolErrorNoPermissionForEdit, ToastDuration.Short, textSize: 14);
            await toast.Show();
            return;
        }

        if (vm.CurrentFallProtocol?.Ext2 == null)
        {
            await ShowInputPopup("Bemerkung eintragen", "Bemerkung", string.Empty, (result) => {
                if (vm.CurrentFallProtocol != null) {
                    vm.CurrentFallProtocol.Ext2 = result ?? string.Empty;
                }
            }, true, FallProtocol.MaxCommentLength);
        }
    }

    /// <summary>
    /// Shows Ext2 for viewing or editing, with the editable flag following vm.CanEdit.
    /// </summary>
    private async void OnEmergencyDoctorArrivalTimeClicked(object? sender, EventArgs e)
    {
        await ShowInputPopup("Bemerkung eintragen", "Bemerkung", 
            vm.CurrentFallProtocol?.Ext2 ?? string.Empty,
            (result) => {
                if (vm.CurrentFallProtocol != null) {
                    vm.CurrentFallProtocol.Ext2 = result ?? string.Empty;
                }
            }, vm.CanEdit, FallProtocol.MaxCommentLength);
    }

    /// <summary>
    /// Same first-entry flow for the Ext3 field: a toast when editing is not allowed, and a popup
    /// only while the value is still null.
    /// </summary>
    private async void OnStartAndEndTherapyTapped(object? sender, EventArgs e)
    {
        if (!vm.CanEdit)
        {
            var toast = Toast.Make(AppResources.FallProtocolErrorNoPermissionForEdit, ToastDuration.Short, textSize: 14);
            await toast.Show();
            return;
        }

        if (vm.CurrentFallProtocol?.Ext3 == null)
        {
            await ShowInputPopup("Bemerkung eintragen", "Bemerkung", string.Empty, (result) => {
                if (vm.CurrentFallProtocol != null) {
                    vm.CurrentFallProtocol.Ext3 = result ?? string.Empty;
                }
            }, true, FallProtocol.MaxCommentLength);
        }
    }

    /// <summary>
    /// Shows Ext3 with its current value. FallProtocol.MaxCommentLength is the length limit passed
    /// to every popup on this page.
    /// </summary>
    private async void OnStartAndEndTherapyClicked(object? sender, EventArgs e)
    {
        await ShowInputPopup("Bemerkung eintragen", "Bemerkung", 
            vm.CurrentFallProtocol?.Ext3 ?? string.Empty,
            (result) => {
                if (vm.CurrentFallProtocol != null) {
                    vm.CurrentFallProtocol.Ext3 = result ?? string.Empty;
                }
            }, vm.CanEdit, FallProtocol.MaxCommentLength);
    }
}
