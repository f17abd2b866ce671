/*
 * Builds in code the item view for one medication: a titled border whose header shows the drug
 * name and an optional icon, and whose body shows four dose slots, seven weekday labels and two
 * text sections. The constructor sets the view model as binding context, calls SetStyles and
 * routes list selection to the view model's navigate command. CreateMedicationTemplate assembles
 * the view and delegates repeated pieces to AddDoseColumn, AddWeekdayLabel and CreateInfoSection.
 * Most child bindings resolve against the item's binding context by property path. Resources come
 * from FindResource, which checks the popup's own dictionary before the application's.
 */
namespace PeltaVex.Popups;

using CommunityToolkit.Maui.Behaviors;
using CommunityToolkit.Maui.Views;
using Microsoft.Maui.Controls.Internals;
using PeltaVex.Controls;
using PeltaVex.Converters;
using PeltaVex.Core.Localization;
using PeltaVex.Core.ViewModels.CareDocumentation;
using PeltaVex.Infrastructure.Models.Popup;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class MedicationListPopup : Popup<MedicationListPopupResult>
{
    public MedicationListPopup(MedicationListViewModel viewModel)
    {
        // Must run first, because it creates MedicationCollectionView, which the command
        // assignment below depends on.
        InitializeComponent();
        BindingContext = viewModel;
        SetStyles();
        MedicationCollectionView.SelectionChangedCommand = viewModel.NavigateMedicationCommand;
    }

    private TitledBorder CreateMedicationTemplate()
    {
        var titledBorder = new TitledBorder
        {
            Margin = new Thickness(0, 0, 0, 5),
            StyleId = "MedicationTitledBorder"
        };
        // Each created border gets its own name scope, so registering the same name in every copy
        // does not clash across items.
        var nameScope = new NameScope();
        NameScope.SetNameScope(titledBorder, nameScope);
        ((INameScope)nameScope).RegisterName("MedicationTitledBorder", titledBorder);
        // If neither dictionary holds the key, FindResource returns null and the property is set
        // to null.
        titledBorder.SetValue(VisualElement.StyleProperty, FindResource("CareDocumentsTitledBorderStyle"));
        titledBorder.SetValue(TitledBorder.TitleBackgroundProperty, FindResource("PrimarySemiLight"));

        var tapGestureRecognizer = new TapGestureRecognizer();
        // Sourcing this binding from MedicationCollectionView makes it read
        // SelectionChangedCommand from the collection view's BindingContext (the popup's view
        // model) rather than from the item. The "." parameter binding then passes the tapped item
        // itself.
        tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.SelectionChangedCommand", source: MedicationCollectionView));
        tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
        titledBorder.GestureRecognizers.Add(tapGestureRecognizer);

        // The star column takes the drug name and the auto column sizes to the icon.
        var titleGrid = new Grid
        {
            ColumnDefinitions = { new ColumnDefinition(GridLength.Star), new ColumnDefinition(GridLength.Auto) },
            HeightRequest = 30
        };
        var drugLabel = new Label
        {
            FontAttributes = FontAttributes.Bold,
            FontSize = 18,
            HorizontalOptions = LayoutOptions.Start,
            VerticalTextAlignment = TextAlignment.Center
        };
        drugLabel.SetBinding(Label.TextProperty, new Binding("Drug"));
        // Text color comes from the item's Ext4 value through a converter resource; a missing
        // resource yields a null converter, so the raw value is passed through.
        drugLabel.SetBinding(Label.TextColorProperty, new Binding("Ext4", converter: (IValueConverter)FindResource("medicationLinkColorConverter")));
        titleGrid.Children.Add(drugLabel);
        var everydayImage = new Image
        {
            Aspect = Aspect.AspectFit,
            Margin = new Thickness(5),
            Source = ImageSource.FromFile("icon_everyday")
        };
        Grid.SetColumn(everydayImage, 1);
        // The icon shows only while the item's IsInFuture is true.
        everydayImage.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsInFuture"));
        titleGrid.Children.Add(everydayImage);
        titledBorder.SetValue(TitledBorder.TitleContentProperty, titleGrid);

        var contentLayout = new VerticalStackLayout
        {
            Margin = new Thickness(0, 0),
            Padding = new Thickness(3)
        };
        contentLayout.SetBinding(VisualElement.BackgroundColorProperty, new Binding("IsChecked", converter: (IValueConverter)FindResource("medicationCheckedBackgroundConverter")));
        contentLayout.SetDynamicResource(VisualElement.StyleProperty, "ItemVerticalStackLayoutStyle");

        // Four pairs of columns, each a fixed 35-unit icon column followed by a star label column.
        // AddDoseColumn takes the even index of a pair: index 4 puts the evening icon in column 4
        // and the "Afternoon" value in column 5.
        var dosesGrid = new Grid
        {
            ColumnDefinitions =
            {
                new ColumnDefinition(new GridLength(35)), new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(new GridLength(35)), new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(new GridLength(35)), new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(new GridLength(35)), new ColumnDefinition(GridLength.Star)
            },
            ColumnSpacing = 10,
            HeightRequest = 30
        };
        AddDoseColumn(dosesGrid, 0, "icon_morning", new Thickness(5), "Morning");
        // A null margin leaves the image's default margin untouched.
        AddDoseColumn(dosesGrid, 2, "icon_noon", null, "Noon");
        AddDoseColumn(dosesGrid, 4, "icon_evening", new Thickness(2), "Afternoon");
        AddDoseColumn(dosesGrid, 6, "icon_night", new Thickness(2), "Night");
        contentLayout.Children.Add(dosesGrid);

        // Seven equal columns, Monday in column 0 through Sunday in column 6.
        var weekdayGrid = new Grid
        {
            ColumnDefinitions =
            {
                new ColumnDefinition(GridLength.Star), new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Star), new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Star), new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Star)
            },
            HeightRequest = 20
        };
        AddWeekdayLabel(weekdayGrid, 0, "Monday", AppResources.medication_monday);
        AddWeekdayLabel(weekdayGrid, 1, "Tuesday", AppResources.medication_tuesday);
        AddWeekdayLabel(weekdayGrid, 2, "Wednesday", AppResources.medication_wednesday);
        AddWeekdayLabel(weekdayGrid, 3, "Thursday", AppResources.medication_thursday);
        AddWeekdayLabel(weekdayGrid, 4, "Friday", AppResources.medication_friday);
        AddWeekdayLabel(weekdayGrid, 5, "Saturday", AppResources.medication_saturday);
        AddWeekdayLabel(weekdayGrid, 6, "Sunday", AppResources.medication_sunday);
        contentLayout.Children.Add(weekdayGrid);

        // The serving section binds to Ext3 and uses 5-unit spacing; the info section below binds
        // to Ext1 with default spacing.
        contentLayout.Children.Add(CreateInfoSection(new VerticalStackLayout { Spacing = 5 }, AppResources.medication_serving, "Ext3"));
        contentLayout.Children.Add(CreateInfoSection(new VerticalStackLayout(), AppResources.medication_info, "Ext1"));

        titledBorder.SetValue(TitledBorder.BorderContentProperty, contentLayout);
        return titledBorder;
    }

    /// <summary>
    /// Adds an icon at column and a bold, tail-truncated label bound to path at column + 1. The
    /// caller must therefore leave room for two columns.
    /// </summary>
    private void AddDoseColumn(Grid grid, int column, string icon, Thickness? iconMargin, string path)
    {
        var image = new Image
        {
            Aspect = Aspect.AspectFit,
            HorizontalOptions = LayoutOptions.Center,
            Source = ImageSource.FromFile(icon)
        };
        Grid.SetColumn(image, column);
        // The margin is applied only when the caller supplies one.
        if (iconMargin.HasValue)
            image.Margin = iconMargin.Value;
        var tintBehavior = new IconTintColorBehavior();
        // Tints the icon with the FontDark resource color.
        tintBehavior.SetValue(IconTintColorBehavior.TintColorProperty, FindResource("FontDark"));
        image.Behaviors.Add(tintBehavior);
        grid.Children.Add(image);

        var label = new Label
        {
            FontAttributes = FontAttributes.Bold,
            HorizontalTextAlignment = TextAlignment.Center,
            LineBreakMode = LineBreakMode.TailTruncation,
            VerticalTextAlignment = TextAlignment.Center
        };
        Grid.SetColumn(label, column + 1);
        label.SetBinding(Label.TextProperty, new Binding(path));
        grid.Children.Add(label);
    }

    /// <summary>
    /// The label text is a fixed localized string. Only its visibility follows the item, through
    /// the bound path and VisibilityValueConverter.
    /// </summary>
    private static void AddWeekdayLabel(Grid grid, int column, string path, string text)
    {
        var label = new Label
        {
            FontAttributes = FontAttributes.Bold,
            HorizontalTextAlignment = TextAlignment.Center,
            Text = text,
            VerticalTextAlignment = TextAlignment.Center
        };
        Grid.SetColumn(label, column);
        label.SetBinding(VisualElement.IsVisibleProperty, new Binding(path, converter: new VisibilityValueConverter()));
        grid.Children.Add(label);
    }

    private VerticalStackLayout CreateInfoSection(VerticalStackLayout section, string title, string path)
    {
        var titleLabel = new Label { Style = (Style)FindResource("ItemTitleLabelStyle") };
        // The source is the fixed title string, so this label does not follow the item. For
        // example, a title "Info" displays as "Info:".
        titleLabel.SetBinding(Label.TextProperty, new Binding(".", stringFormat: "{0}:", source: title));
        section.Children.Add(titleLabel);

        var valueLabel = new Label { HorizontalTextAlignment = TextAlignment.Start };
        // The value line binds to the item's property at path.
        valueLabel.SetBinding(Label.TextProperty, new Binding(path));
        section.Children.Add(valueLabel);
        return section;
    }

    private object FindResource(string key)
    {
        // Resources defined on the popup take precedence over application-wide ones with the same
        // key.
        if (Resources.TryGetValue(key, out var value))
            return value;
        // The null-conditional yields null when there is no current application; comparing with
        // true turns that into a miss, so null is returned.
        return Application.Current?.Resources.TryGetValue(key, out value) == true ? value : null;
    }
}
