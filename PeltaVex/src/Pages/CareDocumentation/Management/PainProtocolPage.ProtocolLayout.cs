/*
 * Builds the pain protocol page's controls in code and binds each one by property name to members
 * of PainProtocolViewModel on the binding context. CreateProtocolLayout stacks the back button,
 * client name and id, the start date and time pickers, three item sections and the done button.
 * CreateItemLayout makes each item section from four property paths. CanEdit governs editing
 * across the page.
 */
using Microsoft.Maui.Controls;
using PeltaVex.Core.Models.DataBase;
using PeltaVex.Core.ViewModels.CareDocumentation.Management;
using PeltaVex.Pages.Base;
namespace PeltaVex.Pages.CareDocumentation.Management;

public partial class PainProtocolPage : TallevioContentPage
{
    #region Methods

    private View CreateProtocolLayout()
    {
        var backButton = new Button();
        backButton.SetBinding(Button.CommandProperty, new Binding(nameof(PainProtocolViewModel.BackPressedCommand)));

        var clientNameLabel = new Label();
        // The dotted path reads Fullname through the CurrentClient object rather than from the
        // view model itself.
        clientNameLabel.SetBinding(Label.TextProperty, new Binding("CurrentClient.Fullname"));

        var clientIdLabel = new Label();
        clientIdLabel.SetBinding(Label.TextProperty, new Binding("CurrentClient.IdString"));

        var doneButton = new Button();
        doneButton.SetBinding(Button.CommandProperty, new Binding(nameof(PainProtocolViewModel.DoneCommand)));
        // When editing is not allowed, Done is hidden, while the pickers below stay visible but
        // disabled.
        doneButton.SetBinding(VisualElement.IsVisibleProperty, new Binding(nameof(PainProtocolViewModel.CanEdit)));

        var startDatePicker = new DatePicker();
        startDatePicker.SetBinding(VisualElement.IsEnabledProperty, new Binding(nameof(PainProtocolViewModel.CanEdit)));

        var startTimePicker = new TimePicker();
        startTimePicker.SetBinding(VisualElement.IsEnabledProperty, new Binding(nameof(PainProtocolViewModel.CanEdit)));

        startDatePicker.SetBinding(DatePicker.DateProperty, new Binding(nameof(PainProtocolViewModel.SelectedStartDate)));
        // The bound bounds limit which dates can be chosen. DateProperty binds two-way by default,
        // so the user's choice flows back into SelectedStartDate.
        startDatePicker.SetBinding(DatePicker.MaximumDateProperty, new Binding(nameof(PainProtocolViewModel.MaxSelectedDate)));
        startDatePicker.SetBinding(DatePicker.MinimumDateProperty, new Binding(nameof(PainProtocolViewModel.MinSelectedDate)));
        startTimePicker.SetBinding(TimePicker.TimeProperty, new Binding(nameof(PainProtocolViewModel.SelectedStartTime)));

        // The three sections differ only in the names passed in. For example, layout1 shows
        // Item1Title above a picker over Item1Source and writes the choice to SelectedItem1.
        var layout1 = CreateItemLayout(
            nameof(PainProtocolViewModel.Item1IsVisible),
            nameof(PainProtocolViewModel.Item1Source),
            nameof(PainProtocolViewModel.SelectedItem1),
            nameof(PainProtocolViewModel.Item1Title));

        var layout2 = CreateItemLayout(
            nameof(PainProtocolViewModel.Item2IsVisible),
            nameof(PainProtocolViewModel.Item2Source),
            nameof(PainProtocolViewModel.SelectedItem2),
            nameof(PainProtocolViewModel.Item2Title));

        var layout3 = CreateItemLayout(
            nameof(PainProtocolViewModel.Item3IsVisible),
            nameof(PainProtocolViewModel.Item3Source),
            nameof(PainProtocolViewModel.SelectedItem3),
            nameof(PainProtocolViewModel.Item3Title));

        // The child order is the top-to-bottom order on screen.
        return new VerticalStackLayout
        {
            Children =
            {
                backButton,
                clientNameLabel,
                clientIdLabel,
                startDatePicker,
                startTimePicker,
                layout1,
                layout2,
                layout3,
                doneButton
            }
        };
    }

    /// <summary>
    /// Each path is resolved against the binding context that the returned stack inherits from the
    /// page.
    /// </summary>
    private static View CreateItemLayout(string isVisiblePath, string sourcePath, string selectedPath, string titlePath)
    {
        var titleLabel = new Label();
        titleLabel.SetBinding(Label.TextProperty, new Binding(titlePath));

        // Each entry in the bound source is shown by its Designation property.
        var picker = new Picker
        {
            ItemDisplayBinding = new Binding(nameof(SpinnerModel.Designation))
        };
        // CanEdit is named here rather than passed in, so every item picker follows the same edit
        // switch.
        picker.SetBinding(VisualElement.IsEnabledProperty, new Binding(nameof(PainProtocolViewModel.CanEdit)));
        picker.SetBinding(Picker.ItemsSourceProperty, new Binding(sourcePath));
        picker.SetBinding(Picker.SelectedItemProperty, new Binding(selectedPath));

        var layout = new VerticalStackLayout
        {
            Children =
            {
                titleLabel,
                picker
            }
        };
        // Binding visibility on the stack hides the title and the picker together.
        layout.SetBinding(VisualElement.IsVisibleProperty, new Binding(isVisiblePath));

        return layout;
    }

    #endregion
}
