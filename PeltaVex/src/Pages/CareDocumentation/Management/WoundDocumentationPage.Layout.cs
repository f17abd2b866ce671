/*
 * Builds the wound documentation page entirely in code and connects every control to the view
 * model through string-path bindings. The constructor creates the layout before any binding
 * context exists, so the bindings resolve only once a context is assigned. When a
 * WoundDocumentationViewModel arrives, OnBindingContextChanged resets DataEntryPanels and then
 * checks whether wound documentation is optional for the client. Editing controls follow the view
 * model's CanEdit flag.
 */
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Maui.Extensions;
using Microsoft.Maui.Controls;
using PeltaVex.Core.Models.DataBase;
using PeltaVex.Core.ViewModels.CareDocumentation.Management;
using PeltaVex.Core.ViewModels.CareDocumentation.Management.WoundDocumentationPages;
using PeltaVex.Pages.Base;
using UraniumUI.Pages;
using UraniumUI.Icons.MaterialSymbols;
using PeltaVex.Core.Utilities;
using PeltaVex.Core.Models.Base;
using PeltaVex.Core.ViewModels.Base;
using PeltaVex.Core.Utilities.Extensions;
using PeltaVex.Core.Interfaces;

namespace PeltaVex.Pages.CareDocumentation.Management;

public partial class WoundDocumentationPage : TallevioContentPage
{
    public WoundDocumentationPage()
    {
        // All bindings are created here without a source and attach to whatever BindingContext is
        // assigned later.
        Content = BuildLayout();
    }

    protected override void OnBindingContextChanged()
    {
        // The base call comes first so the page's standard context handling runs before the panels
        // are reset.
        base.OnBindingContextChanged();

        if (BindingContext is WoundDocumentationViewModel vm)
        {
            // Panels are cleared only when the new context is a WoundDocumentationViewModel, so
            // entries from an earlier context are not carried over; any other context leaves them
            // as they are.
            DataEntryPanels.Clear();


            // Prüfen, ob die Wunddokumentation für den Client optional, erwünscht oder verpflichtend ist
            if (vm.RelevantClientData == RelevantClientDataType.Optional) return;
        }
    }


    #region Layout

    private View BuildLayout()
    {
        // Header
        var headerLayout = new Grid
        {
            ColumnDefinitions =
            {
                new ColumnDefinition(GridLength.Auto),
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Auto)
            }
        };
        // The header actions follow CanEdit, while the back button stays enabled so the page can
        // always be left.

        var backButton = new Button();
        // Binding paths are plain strings resolved at runtime, so renaming a view-model property
        // breaks the binding without a compile error.
        backButton.SetBinding(Button.CommandProperty, "BackPressedCommand");
        headerLayout.Add(backButton, 0, 0);

        var clientLayout = new VerticalStackLayout();
        var clientNameLabel = new Label();
        // The path walks through CurrentClient, and while CurrentClient is null the label shows no
        // text.
        clientNameLabel.SetBinding(Label.TextProperty, "CurrentClient.Fullname");
        var clientIdLabel = new Label();
        clientIdLabel.SetBinding(Label.TextProperty, "CurrentClient.IdString");
        clientLayout.Add(clientNameLabel);
        clientLayout.Add(clientIdLabel);
        headerLayout.Add(clientLayout, 1, 0);

        var actionLayout = new HorizontalStackLayout();
        // Disabling this container disables both action buttons, and their visibility bindings on
        // CanEdit also hide them.
        actionLayout.SetBinding(IsEnabledProperty, "CanEdit", BindingMode.TwoWay);
        var addDocumentButton = new Button();
        addDocumentButton.SetBinding(Button.CommandProperty, "AddDocumentCommand");
        addDocumentButton.SetBinding(IsVisibleProperty, "CanEdit", BindingMode.TwoWay);
        var doneButton = new Button();
        doneButton.SetBinding(Button.CommandProperty, "DoneCommand");
        doneButton.SetBinding(IsVisibleProperty, "CanEdit", BindingMode.TwoWay);
        actionLayout.Add(addDocumentButton);
        actionLayout.Add(doneButton);
        headerLayout.Add(actionLayout, 2, 0);

        // Date and time
        var dateTimeLayout = new HorizontalStackLayout();
        dateTimeLayout.SetBinding(IsEnabledProperty, "CanEdit", BindingMode.TwoWay);

        var startDatePicker = new DatePicker();
        startDatePicker.SetBinding(IsEnabledProperty, "CanEdit", BindingMode.TwoWay);
        startDatePicker.SetBinding(DatePicker.DateProperty, "SelectedStartDate", BindingMode.TwoWay);
        // The view model sets the selectable date range, so the picker accepts no date outside
        // MinSelectedDate to MaxSelectedDate.
        startDatePicker.SetBinding(DatePicker.MaximumDateProperty, "MaxSelectedDate");
        startDatePicker.SetBinding(DatePicker.MinimumDateProperty, "MinSelectedDate");

        var startTimePicker = new TimePicker();
        startTimePicker.SetBinding(TimePicker.TimeProperty, "SelectedStartTime", BindingMode.TwoWay);

        dateTimeLayout.Add(startDatePicker);
        dateTimeLayout.Add(startTimePicker);

        // Origin
        var originPicker = new Picker
        {
            ItemDisplayBinding = new Binding("Designation")
        };
        // ItemDisplayBinding only controls the shown text, so SelectedOrigin receives the whole
        // item object and not its Designation.
        originPicker.SetBinding(IsEnabledProperty, "CanEdit", BindingMode.TwoWay);
        originPicker.SetBinding(Picker.ItemsSourceProperty, "OriginList");
        originPicker.SetBinding(Picker.SelectedItemProperty, "SelectedOrigin", BindingMode.TwoWay);

        // Localisation
        var localisationLayout = new Grid
        {
            ColumnDefinitions =
            {
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Auto)
            }
        };

        var localisationPicker = new Picker
        {
            ItemDisplayBinding = new Binding("Designation")
        };
        localisationPicker.SetBinding(IsEnabledProperty, "CanEdit", BindingMode.TwoWay);
        localisationPicker.SetBinding(Picker.ItemsSourceProperty, "LocalisationList");
        localisationPicker.SetBinding(Picker.SelectedItemProperty, "SelectedLocalisation", BindingMode.TwoWay);
        // The star column gives the picker all the width the auto-sized overview button does not
        // need.
        localisationLayout.Add(localisationPicker, 0, 0);

        var localisationOverviewButton = new Button();
        localisationOverviewButton.SetBinding(Button.CommandProperty, "ShowLocalisationOverviewCommand");
        localisationLayout.Add(localisationOverviewButton, 1, 0);

        // Wound type
        var woundTypePicker = new Picker();
        // This picker has no items source, so the selection travels to the model only as a numeric
        // index written into WoundType.
        woundTypePicker.SetBinding(Picker.SelectedIndexProperty, "CurrentWoundDocumentation.WoundType", BindingMode.TwoWay);

        var mainLayout = new VerticalStackLayout
        {
            headerLayout,
            dateTimeLayout,
            originPicker,
            localisationLayout,
            woundTypePicker
        };

        // Wrapping the stacked sections in a ScrollView keeps the lower fields reachable when the
        // page is taller than the screen.
        return new ScrollView { Content = mainLayout };
    }

    #endregion
}
