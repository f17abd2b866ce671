/*
 * Builds the data template for each medication row: a thin marker shown only for future entries,
 * text fields for the drug and extra values, a row of four time-of-day fields, and a row of seven
 * weekday checkboxes. Every field binds two-way by property name to the row's binding context, so
 * edits write back to that item.
 */
using PeltaVex.Core.Models;
using PeltaVex.Core.Models.DataBase;
using PeltaVex.Infrastructure.Data;
using PeltaVex.ViewModels;
using Microsoft.Maui.Controls.Shapes;
using PeltaVex.Localization;
using CommunityToolkit.Maui.Views;

namespace PeltaVex.Pages.CareDocumentation;

public partial class MedicationListPage : Pages.Base.TallevioContentPage
{
    private static DataTemplate CreateMedicationItemTemplate()
    {
        // MAUI calls this factory for each item view it creates, so every row gets its own
        // controls instead of sharing instances.
        return new DataTemplate(() =>
        {
            // Static local helpers capture nothing, so each call only makes one fresh,
            // independently bound control.
            static Entry TextField(string path)
            {
                var entry = new Entry();
                entry.SetBinding(Entry.TextProperty, new Binding(path, BindingMode.TwoWay));
                return entry;
            }

            static CheckBox DayField(string path)
            {
                var checkBox = new CheckBox();
                checkBox.SetBinding(CheckBox.IsCheckedProperty, new Binding(path, BindingMode.TwoWay));
                return checkBox;
            }

            var futureMarker = new BoxView { HeightRequest = 4 };
            // When IsInFuture is false, the marker is hidden and takes no layout space.
            futureMarker.SetBinding(VisualElement.IsVisibleProperty, new Binding(nameof(Medication.IsInFuture)));

            var times = new HorizontalStackLayout
            {
                TextField(nameof(Medication.Morning)),
                TextField(nameof(Medication.Noon)),
                TextField(nameof(Medication.Afternoon)),
                TextField(nameof(Medication.Night))
            };

            var days = new HorizontalStackLayout
            {
                DayField(nameof(Medication.Monday)),
                DayField(nameof(Medication.Tuesday)),
                DayField(nameof(Medication.Wednesday)),
                DayField(nameof(Medication.Thursday)),
                DayField(nameof(Medication.Friday)),
                DayField(nameof(Medication.Saturday)),
                DayField(nameof(Medication.Sunday))
            };

            // The order of the children sets the top-to-bottom order on screen.
            return new VerticalStackLayout
            {
                futureMarker,
                TextField(nameof(Medication.Drug)),
                TextField(nameof(Medication.Ext4)),
                times,
                days,
                TextField(nameof(Medication.Ext3)),
                TextField(nameof(Medication.Ext1))
            };
        });
    }
}
