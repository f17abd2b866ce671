/*
 * Builds the care planning page's visual tree in code. It sets up a shell title view with the
 * client name, the client id and a done button whose icon depends on the mode, and a 40-unit
 * header whose text switches on CanEdit. Below the header is a delayed, scrollable form of bound
 * editors in two stacks. InitializeComponent assembles the page from static factory helpers, each
 * returning a finished, bound element whose binding paths resolve against whatever binding context
 * reaches it. Grid placement that depends on orientation goes through OnOrientation, and styles
 * and colors come from application resources through FindResource.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using CommunityToolkit.Maui.Converters;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Graphics;
using PeltaVex.Converters;
using PeltaVex.Core.Localization;
using PeltaVex.Infrastructure.MarkupExtensions;
using PeltaVex.Pages.Base;
using Material = UraniumUI.Material.Controls;

namespace PeltaVex.Pages.CareDocumentation.Management;

using Controls;
using Microsoft.Maui.Devices;
using Core.ViewModels.CareDocumentation.Management;

public partial class CarePlanningPage : TallevioContentPage
{
    /// <summary>
    /// The delayed view that holds the form; InitializeComponent builds it.
    /// </summary>
    private Sharpnado.Tabs.DelayedView CurrentDelayedContentView;

    /// <summary>
    /// Assigns CurrentDelayedContentView, as the MemberNotNull attribute promises the compiler, and
    /// sets Content last. The form sits in a Sharpnado DelayedView with a 300 ms delay inside the
    /// root grid's star row. Orientation bindings move the two stacks. By default the planning
    /// stack spans both columns in row 0 and the mission stack spans both columns in row 1 below
    /// it. In landscape the planning stack takes column 0 and the mission stack column 1, each
    /// spanning both rows, so they sit side by side. Editors are capped at 2048 characters, except
    /// the mission-by field at 64.
    /// </summary>
    [MemberNotNull(nameof(CurrentDelayedContentView))]
    private void InitializeComponent()
    {
        var backButtonBehavior = new BackButtonBehavior();
        backButtonBehavior.SetBinding(BackButtonBehavior.CommandProperty, "BackPressedCommand");
        Shell.SetBackButtonBehavior(this, backButtonBehavior);

        Shell.SetTitleView(this, CreateTitleView());

        var rootGrid = new Grid
        {
            RowDefinitions =
            {
                new RowDefinition(new GridLength(40)),
                new RowDefinition(GridLength.Star)
            }
        };

        var titleLabel = new Label { Style = FindResource<Style>("MainTitleLabelStyle") };
        titleLabel.Triggers.Add(new DataTrigger(typeof(Label))
        {
            Binding = new Binding("CanEdit"),
            Value = "True",
            Setters = { new Setter { Property = Label.TextProperty, Value = AppResources.careplanningdetails_title } }
        });
        titleLabel.Triggers.Add(new DataTrigger(typeof(Label))
        {
            Binding = new Binding("CanEdit"),
            Value = "False",
            Setters = { new Setter { Property = Label.TextProperty, Value = AppResources.careplanning_title } }
        });
        rootGrid.Children.Add(new ContentView
        {
            BackgroundColor = FindResource<Color>("PrimaryDark"),
            Content = titleLabel
        });

        var contentGrid = new Grid
        {
            ColumnDefinitions =
            {
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Star)
            },
            ColumnSpacing = 5,
            Margin = new Thickness(5),
            RowDefinitions =
            {
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto)
            },
            RowSpacing = 5
        };

        var planningStack = new VerticalStackLayout
        {
            Margin = new Thickness(0),
            Spacing = 5,
            VerticalOptions = LayoutOptions.Start
        };
        planningStack.SetBinding(Grid.ColumnSpanProperty, OnOrientation(planningStack, Grid.ColumnSpanProperty, "2", "1"));
        planningStack.SetBinding(Grid.RowSpanProperty, OnOrientation(planningStack, Grid.RowSpanProperty, "1", "2"));
        planningStack.Children.Add(CreateStartSection());
        planningStack.Children.Add(CreateEditorSection(AppResources.careplanningdetails_coreproblem, "CurrentCarePlanning.CoreProblem1", 2048, false));
        planningStack.Children.Add(CreateEditorSection(AppResources.careplanningdetails_coregoal, "CurrentCarePlanning.CoreGoal", 2048, true));
        planningStack.Children.Add(CreateServicePlanningSection());
        planningStack.Children.Add(CreateEditorSection(AppResources.careplanningdetails_interventionplanning, "CurrentCarePlanning.InterventionPlanning1", 2048, true));
        contentGrid.Children.Add(planningStack);

        var missionStack = new VerticalStackLayout
        {
            Margin = new Thickness(0),
            VerticalOptions = LayoutOptions.Start
        };
        missionStack.SetBinding(Grid.ColumnProperty, OnOrientation(missionStack, Grid.ColumnProperty, "0", "1"));
        missionStack.SetBinding(Grid.ColumnSpanProperty, OnOrientation(missionStack, Grid.ColumnSpanProperty, "2", "1"));
        missionStack.SetBinding(Grid.RowProperty, OnOrientation(missionStack, Grid.RowProperty, "1", "0"));
        missionStack.SetBinding(Grid.RowSpanProperty, OnOrientation(missionStack, Grid.RowSpanProperty, "1", "2"));
        missionStack.Children.Add(CreateEditorSection(AppResources.careplanningdetails_operationday, "CurrentCarePlanning.MissionPlan", 2048, true));
        missionStack.Children.Add(CreateEditorSection(AppResources.careplanningdetails_operationby, "CurrentCarePlanning.MissionBy", 64, true));
        missionStack.Children.Add(CreateEditorSection(AppResources.careplanningdetails_finalevaluation, "CurrentCarePlanning.ClosingEvaluation", 2048, true));
        contentGrid.Children.Add(missionStack);

        var scrollView = new ScrollView
        {
            Orientation = ScrollOrientation.Vertical,
            Content = contentGrid
        };

        CurrentDelayedContentView = new Sharpnado.Tabs.DelayedView
        {
            DelayInMilliseconds = 300
        };
        Grid.SetRow(CurrentDelayedContentView, 1);
        CurrentDelayedContentView.SetValue(Sharpnado.Tabs.DelayedView.ViewProperty, scrollView);
        rootGrid.Children.Add(CurrentDelayedContentView);

        Content = rootGrid;
    }

    /// <summary>
    /// Lays out a star column holding the client name over the client id, and a 40-unit column for
    /// the done button, which spans both rows.
    /// </summary>
    private static Grid CreateTitleView()
    {
        var titleGrid = new Grid
        {
            ColumnDefinitions =
            {
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(new GridLength(40))
            },
            RowDefinitions =
            {
                new RowDefinition(GridLength.Star),
                new RowDefinition(GridLength.Auto)
            }
        };

        // Keeps the name to one tail-truncated line and aligns it to the bottom of the star row,
        // so it sits right above the id label.
        var clientNameLabel = new Label
        {
            HorizontalOptions = LayoutOptions.Fill,
            HorizontalTextAlignment = TextAlignment.Start,
            Style = FindResource<Style>("Headline"),
            MaxLines = 1,
            LineBreakMode = LineBreakMode.TailTruncation,
            TextColor = Colors.White,
            VerticalOptions = LayoutOptions.Fill,
            VerticalTextAlignment = TextAlignment.End
        };
        Grid.SetRow(clientNameLabel, 0);
        clientNameLabel.SetBinding(Label.TextProperty, "CurrentClient.Fullname");
        titleGrid.Children.Add(clientNameLabel);

        // The id fills the auto-height second row, aligned to its top, with a 5-unit bottom margin
        // under it.
        var clientIdLabel = new Label
        {
            FontAutoScalingEnabled = true,
            HorizontalOptions = LayoutOptions.Fill,
            HorizontalTextAlignment = TextAlignment.Start,
            Margin = new Thickness(0, 0, 0, 5),
            Style = FindResource<Style>("MicroLabelStyle"),
            TextColor = Colors.White,
            VerticalOptions = LayoutOptions.Fill,
            VerticalTextAlignment = TextAlignment.Start
        };
        Grid.SetRow(clientIdLabel, 1);
        clientIdLabel.SetBinding(Label.TextProperty, "CurrentClient.IdString");
        titleGrid.Children.Add(clientIdLabel);

        var doneButton = new ImageButton
        {
            Margin = new Thickness(5, 0),
            Padding = new Thickness(6),
            VerticalOptions = LayoutOptions.Center,
            WidthRequest = 35
        };
        // The button shows only while CanEditItems is true and runs DoneCommand. It has no fixed
        // source; its icon comes only from the Mode triggers below.
        doneButton.SetBinding(VisualElement.IsVisibleProperty, "CanEditItems");
        doneButton.SetBinding(ImageButton.CommandProperty, "DoneCommand");
        Grid.SetColumn(doneButton, 1);
        Grid.SetRowSpan(doneButton, 2);
        // Edit, Add and EditFromDetails share one glyph and Details uses another. For any other
        // Mode value no trigger matches, so the button gets no image.
        doneButton.Triggers.Add(CreateModeTrigger("Edit", "\uDB80\uDD2C"));
        doneButton.Triggers.Add(CreateModeTrigger("Add", "\uDB80\uDD2C"));
        doneButton.Triggers.Add(CreateModeTrigger("Details", "\uDB85\uDF82"));
        doneButton.Triggers.Add(CreateModeTrigger("EditFromDetails", "\uDB80\uDD2C"));
        titleGrid.Children.Add(doneButton);

        return titleGrid;
    }

    /// <summary>
    /// Returns a trigger that applies when the bound Mode equals the given mode string. It then
    /// sets the button source to a size-48 MaterialDesignIcons font image of the given glyph.
    /// </summary>
    private static DataTrigger CreateModeTrigger(string mode, string glyph)
    {
        return new DataTrigger(typeof(ImageButton))
        {
            Binding = new Binding("Mode"),
            Value = mode,
            Setters =
            {
                new Setter
                {
                    Property = ImageButton.SourceProperty,
                    Value = new FontImageSource
                    {
                        FontFamily = "MaterialDesignIcons",
                        Glyph = glyph,
                        Size = 48
                    }
                }
            }
        };
    }

    /// <summary>
    /// Places the start date and time pickers side by side in a two-column grid with a 10-unit
    /// margin, inside a titled section shown only while CanEdit is true.
    /// </summary>
    private static TitledBorder CreateStartSection()
    {
        var datePicker = new TallevioDatePickerField();
        // Turns off clearing so the user can't empty the date. The bound MinSelectedDate and
        // MaxSelectedDate limit which dates can be picked.
        datePicker.SetValue(Material.DatePickerField.AllowClearProperty, false);
        datePicker.SetValue(Material.InputField.CornerRadiusProperty, 5d);
        datePicker.SetBinding(Material.DatePickerField.DateProperty, "SelectedStartDate");
        datePicker.SetBinding(Material.DatePickerField.MaximumDateProperty, "MaxSelectedDate");
        datePicker.SetBinding(Material.DatePickerField.MinimumDateProperty, "MinSelectedDate");
        datePicker.SetValue(Material.DatePickerField.TextColorProperty, FindResource<Color>("FontDark"));
        datePicker.SetValue(Material.InputField.TitleProperty, AppResources.addprogress_date);
        datePicker.SetValue(Material.InputField.TitleColorProperty, FindResource<Color>("FontDark"));
        datePicker.SetValue(Material.InputField.IconProperty, new FontImageSource
        {
            FontFamily = "MaterialDesignIcons",
            Glyph = "\uDB82\uDF67"
        });

        var timePicker = new Material.TimePickerField();
        timePicker.SetValue(Material.TimePickerField.AllowClearProperty, false);
        timePicker.SetValue(Material.InputField.CornerRadiusProperty, 5d);
        // Column 1 puts the time to the right of the date, which stays in the default column 0.
        Grid.SetColumn(timePicker, 1);
        timePicker.SetValue(Material.TimePickerField.TextColorProperty, FindResource<Color>("FontDark"));
        timePicker.SetBinding(Material.TimePickerField.TimeProperty, "SelectedStartTime");
        timePicker.SetValue(Material.InputField.TitleProperty, AppResources.addprogress_time);
        timePicker.SetValue(Material.InputField.TitleColorProperty, FindResource<Color>("FontDark"));
        timePicker.SetValue(Material.InputField.IconProperty, new FontImageSource
        {
            FontFamily = "MaterialDesignIcons",
            Glyph = "\uDB80\uDD50"
        });

        var pickerGrid = new Grid
        {
            ColumnDefinitions =
            {
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Star)
            },
            ColumnSpacing = 5,
            Margin = new Thickness(10)
        };
        pickerGrid.Children.Add(datePicker);
        pickerGrid.Children.Add(timePicker);

        var section = new TitledBorder();
        section.SetValue(TitledBorder.TitleProperty, AppResources.addurinetest_date);
        section.SetBinding(VisualElement.IsVisibleProperty, "CanEdit");
        section.SetValue(TitledBorder.BorderContentProperty, pickerGrid);
        return section;
    }

    /// <summary>
    /// Shows either an editable service picker or a read-only label, both driven by
    /// ServicePlanningIsReadonly. The picker is visible through an InvertedBoolConverter and the
    /// read-only section directly, so for a true or false flag only one of them shows. Both share
    /// the single cell of one grid. The wrapping BlockableGrid gets the same flag as its
    /// BlockContent.
    /// </summary>
    private static BlockableGrid CreateServicePlanningSection()
    {
        // Each item in ServicePlanningList appears in the picker through its Designation property.
        var servicePicker = new Material.PickerField
        {
            ItemDisplayBinding = new Binding("Designation")
        };
        servicePicker.SetBinding(VisualElement.IsVisibleProperty, new Binding("ServicePlanningIsReadonly", converter: new InvertedBoolConverter()));
        servicePicker.SetValue(Material.PickerField.AllowClearProperty, false);
        servicePicker.SetValue(Material.InputField.CornerRadiusProperty, 5d);
        servicePicker.SetBinding(Material.PickerField.ItemsSourceProperty, "ServicePlanningList");
        servicePicker.SetBinding(Material.PickerField.SelectedItemProperty, "SelectedServicePlanning");
        servicePicker.SetValue(Material.PickerField.TextColorProperty, FindResource<Color>("FontDark"));
        servicePicker.SetValue(Material.InputField.TitleProperty, AppResources.careplanningdetails_serviceplanning);

        var serviceLabel = new Label { Margin = new Thickness(10) };
        // The read-only text is CurrentCarePlanning.ServicePlanning, passed one way through
        // CarePlanningServiceConverter, so this label never writes back.
        serviceLabel.SetBinding(Label.TextProperty, new Binding("CurrentCarePlanning.ServicePlanning", BindingMode.OneWay, new CarePlanningServiceConverter()));

        var readonlySection = new TitledBorder();
        readonlySection.SetBinding(VisualElement.IsVisibleProperty, "ServicePlanningIsReadonly");
        readonlySection.SetValue(TitledBorder.TitleProperty, AppResources.careplanningdetails_serviceplanning);
        readonlySection.SetValue(TitledBorder.BorderContentProperty, new Border
        {
            Style = FindResource<Style>("EditableBorderStyle"),
            Content = serviceLabel
        });

        var serviceGrid = new Grid();
        serviceGrid.Children.Add(servicePicker);
        serviceGrid.Children.Add(readonlySection);

        var blockableGrid = new BlockableGrid();
        blockableGrid.SetBinding(BlockableGrid.BlockContentProperty, "ServicePlanningIsReadonly");
        blockableGrid.SetValue(BlockableGrid.GridContentProperty, serviceGrid);
        return blockableGrid;
    }

    /// <summary>
    /// Wraps an editor that grows with its text in a styled border, with the title used both as the
    /// section title and as the editor placeholder. With withMinimumHeight the border requests at
    /// least 140 units; of the callers, only the core problem section passes false.
    /// </summary>
    private static TitledBorder CreateEditorSection(string title, string textPath, int maxLength, bool withMinimumHeight)
    {
        var editor = new Editor
        {
            AutoSize = EditorAutoSizeOption.TextChanges,
            MaxLength = maxLength,
            Placeholder = title,
            Style = FindResource<Style>("EditorFieldStyle")
        };
        editor.SetBinding(Editor.TextProperty, textPath);

        var border = new Border
        {
            Style = FindResource<Style>("EditableBorderStyle"),
            Content = editor
        };
        if (withMinimumHeight)
        {
            border.MinimumHeightRequest = 140;
        }

        var section = new TitledBorder();
        section.SetValue(TitledBorder.TitleProperty, title);
        section.SetValue(TitledBorder.BorderContentProperty, border);
        return section;
    }

    /// <summary>
    /// Turns an OnOrientationExtension into a binding for a grid attached property. For example,
    /// the mission stack's row passes "1" and "0", giving row 1 by default and row 0 in landscape.
    /// ProvideValue is called through the IMarkupExtension&lt;BindingBase&gt; interface with a
    /// provider naming the target object and property.
    /// </summary>
    private static BindingBase OnOrientation(BindableObject target, BindableProperty property, string defaultValue, string landscapeValue)
    {
        var extension = new OnOrientationExtension
        {
            Default = defaultValue,
            Landscape = landscapeValue
        };
        return ((IMarkupExtension<BindingBase>)extension).ProvideValue(new ValueTargetProvider(target, property));
    }

    /// <summary>
    /// Looks only in Application.Current's resource dictionary. It returns null when there is no
    /// current application, the key is missing or the value isn't a T. Callers assign the result
    /// straight to Style and Color properties, so a missing key leaves that property null.
    /// </summary>
    private static T FindResource<T>(string key) where T : class
    {
        return Application.Current?.Resources.TryGetValue(key, out var value) == true ? value as T : null;
    }

    /// <summary>
    /// A minimal service provider for markup extensions. It answers only requests for
    /// IProvideValueTarget, with itself, and returns null for every other service type.
    /// </summary>
    private sealed class ValueTargetProvider : IServiceProvider, IProvideValueTarget
    {
        public ValueTargetProvider(object targetObject, object targetProperty)
        {
            // Keeps the object and the bindable property that the extension's result will be
            // applied to, so the extension can read them as its target.
            TargetObject = targetObject;
            TargetProperty = targetProperty;
        }

        public object TargetObject { get; }

        public object TargetProperty { get; }

        public object GetService(Type serviceType)
        {
            return serviceType == typeof(IProvideValueTarget) ? this : null;
        }
    }
}
