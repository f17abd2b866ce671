/*
 * Builds the vital-values page in code, binding every control by property path to the page's
 * binding context; the whole values stack is enabled only while CanEdit is true.
 */
using CommunityToolkit.Maui.Core.Extensions;
using CommunityToolkit.Maui.Core.Primitives;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls;
using PeltaVex.Core.Helpers;
using PeltaVex.Core.Models.DataBase;
using PeltaVex.Core.ViewModels.CareDocumentation.Management;
using PeltaVex.Pages.Base;


namespace PeltaVex.Pages.CareDocumentation.Management;

[XamlFilePath("Pages/CareDocumentation/Management/VitalValuesPage.xaml")]
public partial class VitalValuesPage : TallevioContentPage
{
    private void InitializeComponent()
    {
        var backButton = new Button();
        backButton.SetBinding(Button.CommandProperty, nameof(VitalValuesViewModel.BackPressedCommand));

        var clientNameLabel = new Label();
        clientNameLabel.SetBinding(Label.TextProperty, "CurrentClient.Fullname");

        var clientIdLabel = new Label();
        clientIdLabel.SetBinding(Label.TextProperty, "CurrentClient.IdString");

        var doneButton = new Button();
        doneButton.SetBinding(Button.CommandProperty, nameof(VitalValuesViewModel.DoneCommand));
        doneButton.SetBinding(VisualElement.IsVisibleProperty, nameof(VitalValuesViewModel.CanEdit));

        var startDatePicker = new DatePicker();
        startDatePicker.SetBinding(VisualElement.IsEnabledProperty, nameof(VitalValuesViewModel.CanEdit));
        startDatePicker.SetBinding(DatePicker.DateProperty, nameof(VitalValuesViewModel.SelectedStartDate));
        startDatePicker.SetBinding(DatePicker.MaximumDateProperty, nameof(VitalValuesViewModel.MaxSelectedDate));
        startDatePicker.SetBinding(DatePicker.MinimumDateProperty, nameof(VitalValuesViewModel.MinSelectedDate));

        var startTimePicker = new TimePicker();
        startTimePicker.SetBinding(TimePicker.TimeProperty, nameof(VitalValuesViewModel.SelectedStartTime));

        var bmiEntry = new Entry { IsReadOnly = true };
        bmiEntry.SetBinding(Entry.TextProperty, nameof(VitalValuesViewModel.Bmi), BindingMode.TwoWay);

        var valuesLayout = new VerticalStackLayout
        {
            startDatePicker,
            startTimePicker,
            CreateValueEntry("CurrentVitalValues.Pulse", Keyboard.Numeric),
            CreateValueEntry("CurrentVitalValues.PulseBem", Keyboard.Text),
            CreateValueEntry("CurrentVitalValues.Temperature", Keyboard.Numeric),
            CreateValueEntry("CurrentVitalValues.TemperatureBem", Keyboard.Text),
            CreateValueEntry("CurrentVitalValues.BloodpressureSys", Keyboard.Numeric),
            CreateValueEntry("CurrentVitalValues.BloodpressureDia", Keyboard.Numeric),
            CreateValueEntry("CurrentVitalValues.BloodpressureBem", Keyboard.Text),
            CreateValueEntry("CurrentVitalValues.Bloodsugar", Keyboard.Numeric),
            CreateValueEntry("CurrentVitalValues.BloodsugarBem", Keyboard.Text),
            CreateValueEntry(nameof(VitalValuesViewModel.Weight), Keyboard.Numeric),
            CreateValueEntry("CurrentVitalValues.WeightBem", Keyboard.Text),
            CreateValueEntry(nameof(VitalValuesViewModel.Height), Keyboard.Numeric),
            CreateVitalReserveSection(),
            bmiEntry
        };
        valuesLayout.SetBinding(VisualElement.IsEnabledProperty, nameof(VitalValuesViewModel.CanEdit));

        Content = new ScrollView
        {
            Content = new VerticalStackLayout
            {
                backButton,
                clientNameLabel,
                clientIdLabel,
                doneButton,
                valuesLayout
            }
        };
    }

    private static Entry CreateValueEntry(string path, Keyboard keyboard)
    {
        var entry = new Entry { Keyboard = keyboard };
        // Two-way, so typed text writes back to the bound path, including nested
        // CurrentVitalValues members.
        entry.SetBinding(Entry.TextProperty, path, BindingMode.TwoWay);
        return entry;
    }
}
