/*
 * Builds the import/export form in code: a Shell title view with the client name, id and a done
 * button, a header whose text switches on CanEdit, and date/time, import, export and current-needs
 * fields inside a DelayedView. Controls bind by property path to the binding context. The two
 * columns get their row and column placement from orientation bindings made by
 * SetOrientationBinding.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using CommunityToolkit.Maui.Converters;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Controls.Xaml.Internals;
using Microsoft.Maui.Graphics;
using Sharpnado.Tabs;
using PeltaVex.Controls;
using PeltaVex.Converters;
using PeltaVex.Core.Localization;
using PeltaVex.Infrastructure.MarkupExtensions;
using PeltaVex.Pages.Base;
using UraniumUI.Material.Controls;

namespace PeltaVex.Pages.CareDocumentation.Management;

public partial class ImportExportPage : TallevioContentPage
{
    /// <summary>
    /// The delayed view that holds the form; InitializeComponent builds it.
    /// </summary>
    private Sharpnado.Tabs.DelayedView CurrentDelayedContentView;

    /// <summary>
    /// Every style and color comes through FindResource, so any missing key throws
    /// KeyNotFoundException and stops construction.
    /// </summary>
    [MemberNotNull(nameof(CurrentDelayedContentView))]
    private void InitializeComponent()
    {
        INameScope nameScope = NameScope.GetNameScope(this) ?? new NameScope();
        NameScope.SetNameScope(this, nameScope);

        var backButtonBehavior = new BackButtonBehavior();
        backButtonBehavior.SetBinding(BackButtonBehavior.CommandProperty, "BackPressedCommand");
        Shell.SetBackButtonBehavior(this, backButtonBehavior);

        // Title view
        var titleGrid = new Grid
        {
            ColumnDefinitions = new ColumnDefinitionCollection(new ColumnDefinition(GridLength.Star), new ColumnDefinition(GridLength.Auto)),
            RowDefinitions = new RowDefinitionCollection(new RowDefinition(GridLength.Star), new RowDefinition(GridLength.Auto))
        };

        var clientNameLabel = new Label
        {
            HorizontalOptions = LayoutOptions.Fill,
            HorizontalTextAlignment = TextAlignment.Start,
            Style = (Style)FindResource("Headline"),
            MaxLines = 1,
            LineBreakMode = LineBreakMode.TailTruncation,
            TextColor = Colors.White,
            VerticalOptions = LayoutOptions.Fill,
            VerticalTextAlignment = TextAlignment.End
        };
        Grid.SetRow(clientNameLabel, 0);
        clientNameLabel.SetBinding(Label.TextProperty, "CurrentClient.Fullname");
        titleGrid.Children.Add(clientNameLabel);

        var clientIdLabel = new Label
        {
            FontAutoScalingEnabled = true,
            HorizontalOptions = LayoutOptions.Fill,
            HorizontalTextAlignment = TextAlignment.Start,
            Margin = new Thickness(0d, 0d, 0d, 5d),
            Style = (Style)FindResource("MicroLabelStyle"),
            TextColor = Colors.White,
            VerticalOptions = LayoutOptions.Fill,
            VerticalTextAlignment = TextAlignment.Start
        };
        Grid.SetRow(clientIdLabel, 1);
        clientIdLabel.SetBinding(Label.TextProperty, "CurrentClient.IdString");
        titleGrid.Children.Add(clientIdLabel);

        var doneButton = new ImageButton
        {
            Margin = new Thickness(5d, 0d),
            Padding = new Thickness(4d),
            VerticalOptions = LayoutOptions.Center,
            WidthRequest = 40d,
            Source = new FontImageSource
            {
                FontFamily = "MaterialDesignIcons",
                Glyph = "\uDB80\uDD2C",
                Size = 48d
            }
        };
        doneButton.SetBinding(ImageButton.CommandProperty, "DoneCommand");
        Grid.SetColumn(doneButton, 1);
        Grid.SetRowSpan(doneButton, 2);
        doneButton.SetBinding(VisualElement.IsVisibleProperty, "CanEdit");
        titleGrid.Children.Add(doneButton);

        Shell.SetTitleView(this, titleGrid);

        // Page content
        var rootGrid = new Grid
        {
            RowDefinitions = new RowDefinitionCollection(new RowDefinition(new GridLength(40d)), new RowDefinition(GridLength.Star))
        };

        var headerLabel = new Label
        {
            Style = (Style)FindResource("MainTitleLabelStyle")
        };
        headerLabel.Triggers.Add(new DataTrigger(typeof(Label))
        {
            Binding = new Binding("CanEdit"),
            Value = "True",
            Setters = { new Setter { Property = Label.TextProperty, Value = AppResources.importexport_additem } }
        });
        headerLabel.Triggers.Add(new DataTrigger(typeof(Label))
        {
            Binding = new Binding("CanEdit"),
            Value = "False",
            Setters = { new Setter { Property = Label.TextProperty, Value = AppResources.importexport_title } }
        });

        var headerView = new ContentView
        {
            BackgroundColor = (Color)FindResource("PrimaryDark"),
            Content = headerLabel
        };
        rootGrid.Children.Add(headerView);

        var delayedView = new DelayedView();
        nameScope.RegisterName("CurrentDelayedContentView", delayedView);
        if (delayedView.StyleId == null)
        {
            delayedView.StyleId = "CurrentDelayedContentView";
        }
        CurrentDelayedContentView = delayedView;
        Grid.SetRow(delayedView, 1);

        var scrollView = new ScrollView
        {
            Orientation = ScrollOrientation.Vertical
        };

        var contentGrid = new Grid
        {
            ColumnDefinitions = new ColumnDefinitionCollection(new ColumnDefinition(GridLength.Star), new ColumnDefinition(GridLength.Star)),
            ColumnSpacing = 5d,
            Margin = new Thickness(5d),
            RowDefinitions = new RowDefinitionCollection(new RowDefinition(GridLength.Auto), new RowDefinition(GridLength.Auto)),
            RowSpacing = 5d
        };

        // Date, time and import
        var importColumn = new VerticalStackLayout
        {
            Margin = new Thickness(0d),
            Spacing = 5d,
            VerticalOptions = LayoutOptions.Start
        };
        SetOrientationBinding(importColumn, Grid.ColumnSpanProperty, "2", "1", nameScope);
        SetOrientationBinding(importColumn, Grid.RowSpanProperty, "1", "2", nameScope);

        var dateTimeBorder = new TitledBorder();
        dateTimeBorder.SetValue(TitledBorder.TitleProperty, AppResources.addurinetest_date);

        var dateTimeGrid = new Grid
        {
            ColumnDefinitions = new ColumnDefinitionCollection(new ColumnDefinition(GridLength.Star), new ColumnDefinition(GridLength.Star)),
            ColumnSpacing = 5d,
            Margin = new Thickness(10d)
        };
        Grid.SetRow(dateTimeGrid, 1);

        var datePicker = new TallevioDatePickerField();
        datePicker.SetValue(DatePickerField.AllowClearProperty, false);
        datePicker.SetValue(InputField.CornerRadiusProperty, 5d);
        datePicker.SetBinding(DatePickerField.DateProperty, "SelectedStartDate");
        datePicker.SetBinding(DatePickerField.MaximumDateProperty, "MaxSelectedDate");
        datePicker.SetBinding(DatePickerField.MinimumDateProperty, "MinSelectedDate");
        datePicker.SetValue(DatePickerField.TextColorProperty, FindResource("FontDark"));
        datePicker.SetValue(InputField.TitleProperty, AppResources.addprogress_date);
        datePicker.SetValue(InputField.TitleColorProperty, FindResource("FontDark"));
        datePicker.SetValue(InputField.IconProperty, new FontImageSource
        {
            FontFamily = "MaterialDesignIcons",
            Glyph = "\uDB82\uDF67"
        });
        dateTimeGrid.Children.Add(datePicker);

        var timePicker = new TimePickerField();
        timePicker.SetValue(TimePickerField.AllowClearProperty, false);
        timePicker.SetValue(InputField.CornerRadiusProperty, 5d);
        Grid.SetColumn(timePicker, 1);
        timePicker.SetValue(TimePickerField.TextColorProperty, FindResource("FontDark"));
        timePicker.SetBinding(TimePickerField.TimeProperty, "SelectedStartTime");
        timePicker.SetValue(InputField.TitleProperty, AppResources.addprogress_time);
        timePicker.SetValue(InputField.TitleColorProperty, FindResource("FontDark"));
        timePicker.SetValue(InputField.IconProperty, new FontImageSource
        {
            FontFamily = "MaterialDesignIcons",
            Glyph = "\uDB80\uDD50"
        });
        dateTimeGrid.Children.Add(timePicker);

        dateTimeBorder.SetValue(TitledBorder.BorderContentProperty, dateTimeGrid);
        importColumn.Children.Add(dateTimeBorder);

        var importBorder = new TitledBorder();
        importBorder.SetValue(TitledBorder.TitleProperty, AppResources.importexport_importhint);

        var importStack = new VerticalStackLayout();

        var importAmountGrid = new Grid
        {
            ColumnDefinitions = new ColumnDefinitionCollection(new ColumnDefinition(GridLength.Star), new ColumnDefinition(GridLength.Auto)),
            ColumnSpacing = 5d
        };

        var importField = new TallevioNumericTextField();
        importField.SetValue(InputField.TitleColorProperty, FindResource("Primary"));
        importField.SetValue(InputField.BorderColorProperty, FindResource("Primary"));
        importField.MinimumWidthRequest = 130d;
        importField.SetBinding(TextField.TextProperty, "CurrentImportExport.Import");
        importField.SetValue(InputField.TitleProperty, AppResources.addimportexport_import);
        importAmountGrid.Children.Add(importField);

        var importUnitLabel = new Label
        {
            Margin = new Thickness(0d, 5d, 0d, 0d),
            Text = AppResources.importexport_unit
        };
        Grid.SetColumn(importUnitLabel, 1);
        importAmountGrid.Children.Add(importUnitLabel);

        importStack.Children.Add(importAmountGrid);

        var importTypeBlock = new BlockableGrid();
        importTypeBlock.SetBinding(BlockableGrid.BlockContentProperty, new Binding("CanEdit", converter: new InvertedBoolConverter()));

        var importTypePicker = new PickerField();
        importTypePicker.SetValue(PickerField.AllowClearProperty, false);
        importTypePicker.SetValue(InputField.CornerRadiusProperty, 5d);
        importTypePicker.ItemDisplayBinding = new Binding("Designation");
        importTypePicker.SetBinding(PickerField.ItemsSourceProperty, "ImportTypeList");
        importTypePicker.SetBinding(PickerField.SelectedItemProperty, "SelectedImportType");
        importTypePicker.SetValue(PickerField.TextColorProperty, FindResource("FontDark"));
        importTypePicker.SetValue(InputField.TitleProperty, AppResources.addimportexport_importtype);
        importTypeBlock.SetValue(BlockableGrid.GridContentProperty, importTypePicker);
        importStack.Children.Add(importTypeBlock);

        var importCommentBorder = new Border
        {
            MinimumHeightRequest = 140d,
            Style = (Style)FindResource("EditableBorderStyle"),
            Margin = new Thickness(0d, 5d)
        };
        var importCommentVisibility = new MultiBinding
        {
            Converter = (IMultiValueConverter)FindResource("VariableMultiValueConverter")
        };
        importCommentVisibility.Bindings.Add(new Binding("CanEdit"));
        importCommentVisibility.Bindings.Add(new Binding("CurrentImportExport.ImportComment", converter: new VisibilityValueConverter()));
        importCommentBorder.SetBinding(VisualElement.IsVisibleProperty, importCommentVisibility);

        var importCommentEditor = new Editor
        {
            MaxLength = 255,
            Placeholder = AppResources.importexport_importcommenthint,
            Style = (Style)FindResource("EditorFieldStyle")
        };
        importCommentEditor.SetBinding(Editor.TextProperty, "CurrentImportExport.ImportComment");
        importCommentBorder.Content = importCommentEditor;
        importStack.Children.Add(importCommentBorder);

        importBorder.SetValue(TitledBorder.BorderContentProperty, importStack);
        importColumn.Children.Add(importBorder);
        contentGrid.Children.Add(importColumn);

        // Export and current needs
        var exportColumn = new VerticalStackLayout
        {
            Margin = new Thickness(0d),
            VerticalOptions = LayoutOptions.Start
        };
        SetOrientationBinding(exportColumn, Grid.ColumnProperty, "0", "1", nameScope);
        SetOrientationBinding(exportColumn, Grid.ColumnSpanProperty, "2", "1", nameScope);
        SetOrientationBinding(exportColumn, Grid.RowProperty, "1", "0", nameScope);
        SetOrientationBinding(exportColumn, Grid.RowSpanProperty, "1", "2", nameScope);

        var exportBorder = new TitledBorder();
        exportBorder.SetValue(TitledBorder.TitleProperty, AppResources.importexport_exporthint);

        var exportStack = new VerticalStackLayout();

        var exportAmountGrid = new Grid
        {
            ColumnDefinitions = new ColumnDefinitionCollection(new ColumnDefinition(GridLength.Star), new ColumnDefinition(GridLength.Auto)),
            ColumnSpacing = 5d
        };

        var exportField = new TallevioNumericTextField();
        exportField.SetValue(InputField.TitleColorProperty, FindResource("Primary"));
        exportField.SetValue(InputField.BorderColorProperty, FindResource("Primary"));
        exportField.MinimumWidthRequest = 130d;
        exportField.SetBinding(TextField.TextProperty, "CurrentImportExport.Export");
        exportField.SetValue(InputField.TitleProperty, AppResources.addimportexport_export);
        exportAmountGrid.Children.Add(exportField);

        var exportUnitLabel = new Label
        {
            Margin = new Thickness(0d, 5d, 0d, 0d),
            Text = AppResources.importexport_unit
        };
        Grid.SetColumn(exportUnitLabel, 1);
        exportAmountGrid.Children.Add(exportUnitLabel);

        exportStack.Children.Add(exportAmountGrid);

        var exportTypeBlock = new BlockableGrid();
        exportTypeBlock.SetBinding(BlockableGrid.BlockContentProperty, new Binding("CanEdit", converter: new InvertedBoolConverter()));

        var exportTypePicker = new PickerField();
        exportTypePicker.SetValue(PickerField.AllowClearProperty, false);
        exportTypePicker.SetValue(InputField.CornerRadiusProperty, 5d);
        exportTypePicker.ItemDisplayBinding = new Binding("Designation");
        exportTypePicker.SetBinding(PickerField.ItemsSourceProperty, "ExportTypeList");
        exportTypePicker.SetBinding(PickerField.SelectedItemProperty, "SelectedExportType");
        exportTypePicker.SetValue(PickerField.TextColorProperty, FindResource("FontDark"));
        exportTypePicker.SetValue(InputField.TitleProperty, AppResources.addimportexport_exporttype);
        exportTypeBlock.SetValue(BlockableGrid.GridContentProperty, exportTypePicker);
        exportStack.Children.Add(exportTypeBlock);

        var exportCommentBorder = new Border
        {
            MinimumHeightRequest = 140d,
            Style = (Style)FindResource("EditableBorderStyle"),
            Margin = new Thickness(0d, 5d)
        };
        var exportCommentVisibility = new MultiBinding
        {
            Converter = (IMultiValueConverter)FindResource("VariableMultiValueConverter")
        };
        exportCommentVisibility.Bindings.Add(new Binding("CanEdit"));
        exportCommentVisibility.Bindings.Add(new Binding("CurrentImportExport.ExportComment", converter: new VisibilityValueConverter()));
        exportCommentBorder.SetBinding(VisualElement.IsVisibleProperty, exportCommentVisibility);

        var exportCommentEditor = new Editor
        {
            MaxLength = 255,
            Placeholder = AppResources.importexport_exportcommenthint,
            Style = (Style)FindResource("EditorFieldStyle")
        };
        exportCommentEditor.SetBinding(Editor.TextProperty, "CurrentImportExport.ExportComment");
        exportCommentBorder.Content = exportCommentEditor;
        exportStack.Children.Add(exportCommentBorder);

        exportBorder.SetValue(TitledBorder.BorderContentProperty, exportStack);
        exportColumn.Children.Add(exportBorder);

        var currentNeedsBorder = new TitledBorder();
        currentNeedsBorder.SetValue(TitledBorder.TitleProperty, AppResources.addimportexport_currentneeds);

        var currentNeedsStack = new VerticalStackLayout();

        var currentNeedsGrid = new Grid
        {
            ColumnDefinitions = new ColumnDefinitionCollection(new ColumnDefinition(GridLength.Star), new ColumnDefinition(GridLength.Auto)),
            ColumnSpacing = 5d
        };

        var currentNeedsField = new TallevioNumericTextField();
        currentNeedsField.SetValue(InputField.TitleColorProperty, FindResource("Primary"));
        currentNeedsField.SetValue(InputField.BorderColorProperty, FindResource("Primary"));
        currentNeedsField.MinimumWidthRequest = 130d;
        currentNeedsField.SetBinding(TextField.TextProperty, "CurrentImportExport.CurrentNeeds");
        currentNeedsField.SetValue(InputField.TitleProperty, AppResources.importexport_currentneedshint);
        currentNeedsGrid.Children.Add(currentNeedsField);

        var currentNeedsUnitLabel = new Label
        {
            Margin = new Thickness(0d, 5d, 0d, 0d),
            Text = AppResources.importexport_unit
        };
        Grid.SetColumn(currentNeedsUnitLabel, 1);
        currentNeedsGrid.Children.Add(currentNeedsUnitLabel);

        currentNeedsStack.Children.Add(currentNeedsGrid);
        currentNeedsBorder.SetValue(TitledBorder.BorderContentProperty, currentNeedsStack);
        exportColumn.Children.Add(currentNeedsBorder);

        contentGrid.Children.Add(exportColumn);

        scrollView.Content = contentGrid;
        delayedView.SetValue(DelayedView.ViewProperty, scrollView);
        rootGrid.Children.Add(delayedView);

        Content = rootGrid;
    }

    private void SetOrientationBinding(BindableObject target, BindableProperty property, string defaultValue, string landscapeValue, INameScope nameScope)
    {
        var extension = new OnOrientationExtension
        {
            Default = defaultValue,
            Landscape = landscapeValue
        };
        // The extension reads its target object and property from this provider, so the provider
        // must describe the element that receives the binding.
        var valueTarget = new SimpleValueTargetProvider(new object[] { target, this }, property, new[] { nameScope, nameScope }, this);
        var serviceProvider = new XamlServiceProvider();
        serviceProvider.Add(typeof(IProvideValueTarget), valueTarget);
        serviceProvider.Add(typeof(IReferenceProvider), valueTarget);
        serviceProvider.Add(typeof(IRootObjectProvider), valueTarget);
        target.SetBinding(property, ((IMarkupExtension<BindingBase>)extension).ProvideValue(serviceProvider));
    }

    private object FindResource(string key)
    {
        if (Resources.TryGetValue(key, out var value))
        {
            return value;
        }
        // Page resources take precedence over application resources, and Application.Current is
        // checked because it can be null.
        if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
        {
            return value;
        }
        throw new KeyNotFoundException($"StaticResource not found for key {key}");
    }
}
