/*
 * Builds in code the visual tree for one medication entry shown by MedicationListPopup, which
 * returns a MedicationListPopupResult: a bordered card with a status bar, then rows for dates and
 * drug, serving and type of use, and doses and weekdays. Every part binds to the entry object that
 * becomes its binding context, so one call to LoadDataTemplate yields a card that fills itself
 * from whichever item it is given. Styles, colors and converters come through FindResource, which
 * reads root's resources before the application's. The tap gesture reaches into
 * root.MedicationCollectionView, so root must be set up before a card is built.
 */
using System;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Graphics;
using PeltaVex.Converters;
using PeltaVex.Core.Models;
using PeltaVex.Core.Models.DataBase;
using PeltaVex.Core.ViewModels.CareDocumentation;
using PeltaVex.Core.Localization;
using PeltaVex.Infrastructure.Models.Popup;

namespace PeltaVex.Popups;

public partial class MedicationListPopup : CommunityToolkit.Maui.Views.Popup<MedicationListPopupResult>
{
    private sealed partial class MedicationItemTemplate
    {
        /// <summary>
        /// Each call creates a fresh Border and child tree with its own bindings, so no view is
        /// shared between items.
        /// </summary>
        internal object LoadDataTemplate()
        {
            var medicationBorder = new Border { Margin = new Thickness(0, 0, 0, 5) };
            // The name scope belongs to this card alone, so "MedicationBorder" can be registered
            // once per item without clashing with the same name in other cards.
            var nameScope = new NameScope();
            NameScope.SetNameScope(medicationBorder, nameScope);
            ((INameScope)nameScope).RegisterName("MedicationBorder", medicationBorder);
            // StyleId is filled only when still null, so a value already present on the border is
            // kept.
            if (medicationBorder.StyleId == null)
                medicationBorder.StyleId = "MedicationBorder";

            // The Primary stroke is applied through the style setter, not as a local value. Because
            // a local value wins over a style setter, setting Stroke directly would stop the unread
            // trigger's SemiRed stroke from showing.
            var primaryStroke = FindResource("Primary");
            // The thickness binding takes the whole entry ("."), so the converter gets the entire
            // item rather than one property.
            medicationBorder.SetBinding(Border.StrokeThicknessProperty, new Binding(".", converter: (IValueConverter)FindResource("medicationReserveStrokeThicknessConverter")));
            medicationBorder.SetValue(VisualElement.BackgroundColorProperty, FindResource("ItemBackground"));
            medicationBorder.Padding = new Thickness(0);

            var tapGesture = new TapGestureRecognizer();
            // The command is resolved from the collection view's BindingContext instead of from
            // the item, since the entry object itself does not carry SelectionChangedCommand.
            tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.SelectionChangedCommand", source: root.MedicationCollectionView));
            // The parameter binds to the item itself, so tapping a card passes that entry to
            // SelectionChangedCommand.
            tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
            medicationBorder.GestureRecognizers.Add(tapGesture);

            // The trigger lives in the border's style and applies only while EntryHasBeenRead
            // matches "False"; once it stops matching, the style's own Primary stroke setter
            // applies again.
            var unreadTrigger = new DataTrigger(typeof(Border))
            {
                Binding = new Binding("EntryHasBeenRead"),
                Value = "False"
            };
            unreadTrigger.Setters.Add(new Setter { Property = Border.StrokeProperty, Value = FindResource("SemiRed") });
            unreadTrigger.Setters.Add(new Setter { Property = Border.StrokeThicknessProperty, Value = 2d });
            var borderStyle = new Style(typeof(Border));
            borderStyle.Triggers.Add(unreadTrigger);
            borderStyle.Setters.Add(new Setter { Property = Border.StrokeProperty, Value = primaryStroke });
            // The style is assigned after its trigger and setter are added, so the border receives
            // both together.
            medicationBorder.Style = borderStyle;

            var contentStack = new VerticalStackLayout { Spacing = 0, Padding = new Thickness(0), Margin = new Thickness(0) };

            // A 4-unit colored strip across the top of the card, with 2 units of space below it.
            var statusBar = new BoxView { HeightRequest = 4, Margin = new Thickness(0, 0, 0, 2) };
            // Like the thickness, the strip color is derived from the whole entry, not from one
            // property.
            statusBar.SetBinding(VisualElement.BackgroundColorProperty, new Binding(".", converter: (IValueConverter)FindResource("medicationStatusColorConverter")));
            contentStack.Children.Add(statusBar);

            // Rows 0, 2 and 4 size to the dates/drug, usage and schedule sections, while rows 1
            // and 3 are fixed at 1 unit to hold the horizontal divider lines between them.
            var mainGrid = new Grid
            {
                RowDefinitions = new RowDefinitionCollection(
                    new RowDefinition(GridLength.Auto),
                    new RowDefinition(new GridLength(1)),
                    new RowDefinition(GridLength.Auto),
                    new RowDefinition(new GridLength(1)),
                    new RowDefinition(GridLength.Auto)),
                RowSpacing = 0,
                Padding = new Thickness(0)
            };
            // The card background follows IsChecked through its converter, so selection state is
            // visible on the whole grid below the status strip.
            mainGrid.SetBinding(VisualElement.BackgroundColorProperty, new Binding("IsChecked", converter: (IValueConverter)FindResource("medicationCheckedBackgroundConverter")));

            // Dates and drug
            var headerGrid = new Grid
            {
                ColumnDefinitions = new ColumnDefinitionCollection(
                    new ColumnDefinition(new GridLength(70)),
                    new ColumnDefinition(new GridLength(1)),
                    new ColumnDefinition(GridLength.Star)),
                ColumnSpacing = 5,
                Padding = new Thickness(5, 5)
            };
            Grid.SetRow(headerGrid, 0);

            var datesStack = new VerticalStackLayout { VerticalOptions = LayoutOptions.Center, Spacing = 2, Padding = new Thickness(0), Margin = new Thickness(0) };
            Grid.SetColumn(datesStack, 0);

            var beginHeaderLabel = new Label { Style = (Style)FindResource("MedicationSectionHeaderLabelStyle"), Text = AppResources.medication_begin };
            datesStack.Children.Add(beginHeaderLabel);

            var beginDateLabel = new Label { Style = (Style)FindResource("MedicationMetaLabelStyle") };
            // The begin date is shown as two-digit day, two-digit month and four-digit year,
            // separated by dots.
            beginDateLabel.SetBinding(Label.TextProperty, new Binding("BeginDate", stringFormat: "{0:dd.MM.yyyy}"));
            datesStack.Children.Add(beginDateLabel);

            var stopHeaderLabel = new Label { Style = (Style)FindResource("MedicationSectionHeaderLabelStyle"), Text = AppResources.medication_stop };
            datesStack.Children.Add(stopHeaderLabel);

            var stopDateLabel = new Label { Style = (Style)FindResource("MedicationMetaLabelStyle") };
            // The stop date is bound as ready-made text (StopDateText), with no format applied
            // here.
            stopDateLabel.SetBinding(Label.TextProperty, new Binding("StopDateText"));
            datesStack.Children.Add(stopDateLabel);

            var beginVisumLabel = new Label { Style = (Style)FindResource("MedicationSectionHeaderLabelStyle") };
            // A BeginVisum of "AB" is shown as "V AB"; the visibility converter on the same
            // property decides whether the label is shown at all.
            beginVisumLabel.SetBinding(Label.TextProperty, new Binding("BeginVisum", stringFormat: "V {0}"));
            beginVisumLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("BeginVisum", converter: new VisibilityValueConverter()));
            datesStack.Children.Add(beginVisumLabel);

            headerGrid.Children.Add(datesStack);

            var headerDivider = new BoxView { Style = (Style)FindResource("MedicationVerticalDividerStyle") };
            Grid.SetColumn(headerDivider, 1);
            headerGrid.Children.Add(headerDivider);

            // Row 0 holds the icon and drug name side by side, with the icon in a 20-unit column;
            // row 1 holds the extra info spanning both columns, 10 units below.
            var drugGrid = new Grid
            {
                VerticalOptions = LayoutOptions.Center,
                RowDefinitions = new RowDefinitionCollection(
                    new RowDefinition(GridLength.Auto),
                    new RowDefinition(GridLength.Auto)),
                ColumnDefinitions = new ColumnDefinitionCollection(
                    new ColumnDefinition(new GridLength(20)),
                    new ColumnDefinition(GridLength.Star)),
                ColumnSpacing = 5,
                RowSpacing = 10,
                Padding = new Thickness(0),
                Margin = new Thickness(0)
            };
            Grid.SetColumn(drugGrid, 2);

            var drugIcon = new Image
            {
                VerticalOptions = LayoutOptions.Start,
                Margin = new Thickness(0),
                HorizontalOptions = LayoutOptions.Center,
                WidthRequest = 20,
                HeightRequest = 20
            };
            var drugIconSource = new FontImageSource();
            // The icon color comes from the MorningColor resource through FindResource, like the
            // other colors in the card.
            drugIconSource.SetValue(FontImageSource.ColorProperty, FindResource("MorningColor"));
            drugIconSource.FontFamily = "MaterialDesignIcons";
            drugIconSource.Glyph = "\uDB81\uDC02";
            drugIconSource.Size = 20;
            drugIcon.Source = drugIconSource;
            drugGrid.Children.Add(drugIcon);

            var drugNameLabel = new Label { Style = (Style)FindResource("MedicationDrugNameLabelStyle") };
            Grid.SetColumn(drugNameLabel, 1);
            drugNameLabel.SetBinding(Label.TextProperty, new Binding("Drug"));
            // The drug name wraps to at most three lines.
            drugNameLabel.MaxLines = 3;
            // The name's text color comes from Ext4 through the link color converter, independent
            // of the label style.
            drugNameLabel.SetBinding(Label.TextColorProperty, new Binding("Ext4", converter: (IValueConverter)FindResource("medicationLinkColorConverter")));
            drugGrid.Children.Add(drugNameLabel);

            var drugInfoLabel = new Label { Style = (Style)FindResource("MedicationDrugInfoLabelStyle") };
            Grid.SetRow(drugInfoLabel, 1);
            Grid.SetColumnSpan(drugInfoLabel, 2);
            drugInfoLabel.SetBinding(Label.TextProperty, new Binding("Ext1"));
            // The info label binds both its text and its visibility to Ext1, so the visibility
            // converter decides whether the row shows the text at all.
            drugInfoLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("Ext1", converter: new VisibilityValueConverter()));
            drugGrid.Children.Add(drugInfoLabel);

            headerGrid.Children.Add(drugGrid);
            mainGrid.Children.Add(headerGrid);

            var firstDivider = new BoxView { Style = (Style)FindResource("MedicationHorizontalDividerStyle") };
            Grid.SetRow(firstDivider, 1);
            mainGrid.Children.Add(firstDivider);

            // Serving and type of use
            var usageGrid = new Grid
            {
                ColumnDefinitions = new ColumnDefinitionCollection(
                    new ColumnDefinition(GridLength.Star),
                    new ColumnDefinition(new GridLength(1)),
                    new ColumnDefinition(GridLength.Star)),
                RowDefinitions = new RowDefinitionCollection(
                    new RowDefinition(new GridLength(16)),
                    new RowDefinition(GridLength.Star)),
                ColumnSpacing = 2,
                Padding = new Thickness(5)
            };
            Grid.SetRow(usageGrid, 2);

            var servingHeaderLabel = new Label { Style = (Style)FindResource("MedicationSectionHeaderLabelStyle"), Text = AppResources.medication_serving };
            Grid.SetColumn(servingHeaderLabel, 0);
            Grid.SetRow(servingHeaderLabel, 0);
            usageGrid.Children.Add(servingHeaderLabel);

            // MinimumHeightRequest of 15 gives the value row a height request even when the bound
            // text is empty.
            var servingValueLabel = new Label { Style = (Style)FindResource("MedicationSectionValueLabelStyle"), MinimumHeightRequest = 15 };
            Grid.SetColumn(servingValueLabel, 0);
            Grid.SetRow(servingValueLabel, 1);
            servingValueLabel.SetBinding(Label.TextProperty, new Binding("CategoryDescription"));
            usageGrid.Children.Add(servingValueLabel);

            var usageDivider = new BoxView { Style = (Style)FindResource("MedicationVerticalDividerStyle") };
            Grid.SetColumn(usageDivider, 1);
            Grid.SetRow(usageDivider, 0);
            // Spanning both rows lets the divider run from the header row down through the value
            // row.
            Grid.SetRowSpan(usageDivider, 2);
            usageGrid.Children.Add(usageDivider);

            var typeOfUseHeaderLabel = new Label { Style = (Style)FindResource("MedicationSectionHeaderLabelStyle"), Text = AppResources.medication_type_of_use };
            Grid.SetColumn(typeOfUseHeaderLabel, 2);
            Grid.SetRow(typeOfUseHeaderLabel, 0);
            usageGrid.Children.Add(typeOfUseHeaderLabel);

            var typeOfUseValueLabel = new Label { Style = (Style)FindResource("MedicationSectionValueLabelStyle"), MinimumHeightRequest = 15 };
            Grid.SetColumn(typeOfUseValueLabel, 2);
            Grid.SetRow(typeOfUseValueLabel, 1);
            typeOfUseValueLabel.SetBinding(Label.TextProperty, new Binding("Ext5"));
            usageGrid.Children.Add(typeOfUseValueLabel);

            mainGrid.Children.Add(usageGrid);

            var secondDivider = new BoxView { Style = (Style)FindResource("MedicationHorizontalDividerStyle") };
            Grid.SetRow(secondDivider, 3);
            mainGrid.Children.Add(secondDivider);

            // Doses and weekdays
            var scheduleGrid = new Grid
            {
                ColumnDefinitions = new ColumnDefinitionCollection(
                    new ColumnDefinition(GridLength.Auto),
                    new ColumnDefinition(GridLength.Star)),
                ColumnSpacing = 2,
                Padding = new Thickness(5, 5)
            };
            Grid.SetRow(scheduleGrid, 4);

            var doseGrid = new Grid
            {
                RowDefinitions = new RowDefinitionCollection(
                    new RowDefinition(GridLength.Star),
                    new RowDefinition(GridLength.Star)),
                ColumnDefinitions = new ColumnDefinitionCollection(
                    new ColumnDefinition(GridLength.Star),
                    new ColumnDefinition(GridLength.Star))
            };
            Grid.SetColumn(doseGrid, 0);

            // Doses fill a 2x2 grid: morning at column 0 row 0, midday at column 1 row 0, then the
            // evening caption (bound to Afternoon) at column 0 row 1 and night at column 1 row 1.
            doseGrid.Children.Add(CreateDoseLabel(AppResources.medication_morning_uc, "Morning", 0, 0));
            doseGrid.Children.Add(CreateDoseLabel(AppResources.medication_midday_uc, "Noon", 1, 0));

            // The divider sits in column 1 across both rows, the same column as the midday and
            // night labels.
            var doseDivider = new BoxView { Style = (Style)FindResource("MedicationVerticalDividerStyle") };
            Grid.SetColumn(doseDivider, 1);
            Grid.SetRow(doseDivider, 0);
            Grid.SetRowSpan(doseDivider, 2);
            doseGrid.Children.Add(doseDivider);

            doseGrid.Children.Add(CreateDoseLabel(AppResources.medication_evening_uc, "Afternoon", 0, 1));
            doseGrid.Children.Add(CreateDoseLabel(AppResources.medication_night_uc, "Night", 1, 1));

            scheduleGrid.Children.Add(doseGrid);

            var weekdaysStack = new VerticalStackLayout { Spacing = 0, Margin = new Thickness(0, 0, 0, 0) };
            Grid.SetColumn(weekdaysStack, 1);

            var weekdaysHeaderLabel = new Label { Style = (Style)FindResource("MedicationSectionHeaderLabelStyle"), Text = AppResources.medication_weekdays_lower };
            weekdaysStack.Children.Add(weekdaysHeaderLabel);

            var weekdaysValueLabel = new Label { Style = (Style)FindResource("MedicationSectionValueLabelStyle") };
            // Weekdays come in as ready-made text from WeekdaysText, with no converter.
            weekdaysValueLabel.SetBinding(Label.TextProperty, new Binding("WeekdaysText"));
            weekdaysStack.Children.Add(weekdaysValueLabel);

            scheduleGrid.Children.Add(weekdaysStack);
            mainGrid.Children.Add(scheduleGrid);

            contentStack.Children.Add(mainGrid);
            medicationBorder.Content = contentStack;
            // The border is the root of the card; everything built above hangs under contentStack
            // as its content.
            return medicationBorder;
        }

        /// <summary>
        /// Builds the text as four spans, "caption (value)", where only the value span is bound, to
        /// the property named by dosePath; with caption "X" and a Morning value of "1" the label
        /// reads "X (1)". Column and row place the label inside the dose grid.
        /// </summary>
        private Label CreateDoseLabel(string caption, string dosePath, int column, int row)
        {
            var doseLabel = new Label { Style = (Style)FindResource("MedicationDoseHeaderLabelStyle") };
            Grid.SetColumn(doseLabel, column);
            Grid.SetRow(doseLabel, row);
            var doseText = new FormattedString();
            doseText.Spans.Add(new Span { Text = caption });
            doseText.Spans.Add(new Span { Text = " (" });
            var doseSpan = new Span();
            doseSpan.SetBinding(Span.TextProperty, new Binding(dosePath));
            doseText.Spans.Add(doseSpan);
            doseText.Spans.Add(new Span { Text = ")" });
            doseLabel.FormattedText = doseText;
            return doseLabel;
        }

        /// <summary>
        /// Looks in root's resource dictionary first, so entries defined there win over same-named
        /// application resources. Keys not found there are read from Application.Current.Resources
        /// through its indexer, with no check that the key exists there.
        /// </summary>
        private object FindResource(string key)
        {
            if (root.Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current.Resources[key];
        }
    }
}
