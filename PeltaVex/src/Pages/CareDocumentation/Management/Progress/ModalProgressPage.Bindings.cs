/*
 * Connects the modal progress page's controls to properties and commands of the page's binding
 * context by path strings, so shown values and button actions come from whatever object is set as
 * that context.
 */
using Microsoft.Maui.Controls;
using PeltaVex.Pages.Base;

namespace PeltaVex.Pages.CareDocumentation.Management.Progress;

/// <summary> This class is used to define the GUI for the Modal Progress for the Care Documentation module. </summary>
public partial class ModalProgressPage : TallevioContentPage
{
    /// <summary>
    /// Paths are resolved only at runtime, so a path that names no property on the context raises
    /// no error and leaves the control at its default value.
    /// </summary>
    private void ApplyBindings()
    {
        // Dotted paths walk nested objects; while CurrentClient is null the label shows nothing.
        TitleLabelName.SetBinding(Label.TextProperty, "CurrentClient.Fullname");
        TitleLabelClientId.SetBinding(Label.TextProperty, "CurrentClient.IdString");
        ButtonSignature.SetBinding(ImageButton.CommandProperty, "OpenSignaturePadCommand");
        IsSignatureRequired.SetBinding(RadioButton.IsCheckedProperty, "IsSignatureRequired");
        SignatureImage.SetBinding(Image.IsVisibleProperty, "IsSigned");
        ButtonAddDoc.SetBinding(Button.CommandProperty, "AddDocumentCommand");
        ButtonDone.SetBinding(Button.CommandProperty, "DoneCommand");
        DatePicker.SetBinding(DatePicker.DateProperty, "SelectedDate");
        DatePicker.SetBinding(DatePicker.MaximumDateProperty, "MaxSelectedDate");
        DatePicker.SetBinding(DatePicker.MinimumDateProperty, "MinSelectedDate");
        TimePicker.SetBinding(TimePicker.TimeProperty, "SelectedTime");
        // Each list item is shown by its Designation text, while the selected item is bound as the
        // whole object.
        CatchphrasePicker.ItemDisplayBinding = new Binding("Designation");
        CatchphrasePicker.SetBinding(Picker.ItemsSourceProperty, "CatchphraseList");
        CatchphrasePicker.SetBinding(Picker.SelectedItemProperty, "SelectedCatchphrase");
        ProgressBricksCollectionView.SetBinding(ItemsView.ItemsSourceProperty, "ProgressBricksList");
        ProgressEditor.SetBinding(InputView.MaxLengthProperty, "TextMaxLenght");
        ProgressEditor.SetBinding(Editor.TextProperty, "CurrentProgress.Text1");
        AttachmentsTapGesture.SetBinding(TapGestureRecognizer.CommandProperty, "ShowAttachmentsCommand");
        // Both badge buttons track the same ImageCount value.
        FirstAttachmentsBadgeButton.SetBinding(ImageButtonWithBadge.BadgeProperty, "CurrentProgress.ImageCount");
        SecondAttachmentsBadgeButton.SetBinding(ImageButtonWithBadge.BadgeProperty, "CurrentProgress.ImageCount");
    }
}
