/*
 * Builds the progress entry page in code: a Shell title view with the client's name and id,
 * signature status badges and command buttons, then a body with date and time pickers, a
 * catchphrase picker, a wrapping list of bricks, a text editor and an attachments button. Each
 * control gets its data or command through bindings to binding-context paths, so the view model
 * holds all shared state. Colors and styles are looked up by key in the application resources.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Layouts;
using PeltaVex.Core.Localization;
using PeltaVex.Infrastructure.MarkupExtensions;
using PeltaVex.Pages.Base;
using AndroidSpecific = Microsoft.Maui.Controls.PlatformConfiguration.AndroidSpecific;
using Material = UraniumUI.Material.Controls;

namespace PeltaVex.Pages.CareDocumentation.Management.Progress;

public partial class ProgressPage : TallevioContentPage
{
    public ProgressPage()
    {
        InitializeComponent();
    }

    /// <summary>
    /// The page under the name its templates bind through; InitializeComponent sets it.
    /// </summary>
    private ProgressPage _newProgressPage;

    /// <summary>
    /// The page is registered in its name scope before any control is built, so the orientation
    /// bindings and templates can resolve it by name.
    /// </summary>
    private void InitializeComponent()
    {
        var nameScope = Microsoft.Maui.Controls.Internals.NameScope.GetNameScope(this) ?? new Microsoft.Maui.Controls.Internals.NameScope();
        Microsoft.Maui.Controls.Internals.NameScope.SetNameScope(this, nameScope);
        nameScope.RegisterName("_newProgressPage", this);
        StyleId ??= "_newProgressPage";
        _newProgressPage = this;

        Shell.SetNavBarHasShadow(this, true);
        SetValue(AndroidSpecific.Application.WindowSoftInputModeAdjustProperty, AndroidSpecific.WindowSoftInputModeAdjust.Resize);

        var backButtonBehavior = new BackButtonBehavior();
        backButtonBehavior.SetBinding(BackButtonBehavior.CommandProperty, new Binding("BackPressedCommand"));
        Shell.SetBackButtonBehavior(this, backButtonBehavior);

        // Title bar
        var titleGrid = new Grid
        {
            ColumnDefinitions =
            {
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(new GridLength(40)),
                new ColumnDefinition(new GridLength(40)),
                new ColumnDefinition(new GridLength(40)),
                new ColumnDefinition(new GridLength(40))
            },
            ColumnSpacing = 7,
            RowDefinitions =
            {
                new RowDefinition(GridLength.Star),
                new RowDefinition(GridLength.Auto)
            }
        };

        var clientNameLabel = new Label
        {
            HorizontalOptions = LayoutOptions.Fill,
            HorizontalTextAlignment = TextAlignment.Start,
            MaxLines = 1,
            LineBreakMode = LineBreakMode.TailTruncation,
            TextColor = Colors.White,
            VerticalOptions = LayoutOptions.Fill,
            VerticalTextAlignment = TextAlignment.End
        };
        Grid.SetRow(clientNameLabel, 0);
        clientNameLabel.SetValue(VisualElement.StyleProperty, Resource("Headline"));
        clientNameLabel.SetBinding(Label.TextProperty, new Binding("CurrentClient.Fullname"));
        titleGrid.Children.Add(clientNameLabel);

        var clientIdLabel = new Label
        {
            FontAutoScalingEnabled = true,
            HorizontalOptions = LayoutOptions.Fill,
            HorizontalTextAlignment = TextAlignment.Start,
            Margin = new Thickness(0, 0, 0, 5),
            TextColor = Colors.White,
            VerticalOptions = LayoutOptions.Fill,
            VerticalTextAlignment = TextAlignment.Start
        };
        Grid.SetRow(clientIdLabel, 1);
        clientIdLabel.SetValue(VisualElement.StyleProperty, Resource("MicroLabelStyle"));
        clientIdLabel.SetBinding(Label.TextProperty, new Binding("CurrentClient.IdString"));
        titleGrid.Children.Add(clientIdLabel);

        var signatureGrid = new Grid
        {
            Padding = new Thickness(5),
            VerticalOptions = LayoutOptions.Center,
            WidthRequest = 40
        };
        Grid.SetColumn(signatureGrid, 1);
        Grid.SetRowSpan(signatureGrid, 2);
        var signatureTap = new TapGestureRecognizer();
        signatureTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("OpenSignaturePadCommand"));
        signatureGrid.GestureRecognizers.Add(signatureTap);

        signatureGrid.Children.Add(new Image
        {
            Source = new FontImageSource
            {
                Color = Colors.White,
                FontFamily = "MaterialDesignIcons",
                Glyph = "\uDB86\uDDB9",
                Size = 48
            }
        });

        var signatureRequiredBorder = new Border
        {
            HeightRequest = 18,
            HorizontalOptions = LayoutOptions.End,
            Padding = new Thickness(3),
            StrokeThickness = 2,
            VerticalOptions = LayoutOptions.End,
            WidthRequest = 18,
            StrokeShape = new RoundRectangle { CornerRadius = new CornerRadius(10, 10, 10, 10) }
        };
        signatureRequiredBorder.SetValue(VisualElement.BackgroundColorProperty, Resource("SecondaryOrange"));
        signatureRequiredBorder.SetValue(Border.StrokeProperty, Resource("White"));
        signatureRequiredBorder.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsSignatureRequired"));
        var signatureRequiredIcon = new FontImageSource
        {
            FontFamily = "MaterialDesignIcons",
            Glyph = "\uDB84\uDE38",
            Size = 36
        };
        signatureRequiredIcon.SetValue(FontImageSource.ColorProperty, Resource("White"));
        signatureRequiredBorder.Content = new Image { Source = signatureRequiredIcon };
        signatureGrid.Children.Add(signatureRequiredBorder);

        var signedBorder = new Border
        {
            HeightRequest = 18,
            HorizontalOptions = LayoutOptions.End,
            Padding = new Thickness(3),
            StrokeThickness = 2,
            VerticalOptions = LayoutOptions.End,
            WidthRequest = 18,
            StrokeShape = new RoundRectangle { CornerRadius = new CornerRadius(10, 10, 10, 10) }
        };
        signedBorder.SetValue(VisualElement.BackgroundColorProperty, Resource("SecondaryGreen"));
        signedBorder.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsSigned"));
        signedBorder.SetValue(Border.StrokeProperty, Resource("White"));
        var signedIcon = new FontImageSource
        {
            FontFamily = "MaterialDesignIcons",
            Glyph = "\uDB83\uDE1E",
            Size = 36
        };
        signedIcon.SetValue(FontImageSource.ColorProperty, Resource("White"));
        signedBorder.Content = new Image { Source = signedIcon };
        signatureGrid.Children.Add(signedBorder);

        titleGrid.Children.Add(signatureGrid);

        titleGrid.Children.Add(CreateTitleButton("OpenMessengerCommand", 2, "\uDB85\uDF3E"));
        titleGrid.Children.Add(CreateTitleButton("AddDocumentCommand", 3, "\uDB86\uDE9E"));
        titleGrid.Children.Add(CreateTitleButton("DoneCommand", 4, "\uDB80\uDD2C"));

        Shell.SetTitleView(this, titleGrid);

        // Page content
        var mainGrid = new Grid
        {
            Padding = new Thickness(5),
            RowDefinitions =
            {
                new RowDefinition(new GridLength(40)),
                new RowDefinition(GridLength.Star),
                new RowDefinition(GridLength.Auto)
            },
            RowSpacing = 5
        };

        var headerView = new ContentView
        {
            Margin = new Thickness(-5, -5, -5, 0)
        };
        headerView.SetValue(VisualElement.BackgroundColorProperty, Resource("PrimaryDark"));
        var headerLabel = new Label();
        headerLabel.SetValue(VisualElement.StyleProperty, Resource("MainTitleLabelStyle"));
        headerLabel.Text = AppResources.addprogressbricks_title;
        headerView.Content = headerLabel;
        mainGrid.Children.Add(headerView);

        var contentGrid = new Grid
        {
            ColumnDefinitions =
            {
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Star)
            },
            ColumnSpacing = 5,
            RowDefinitions =
            {
                new RowDefinition(GridLength.Star),
                new RowDefinition(GridLength.Star)
            },
            RowSpacing = 5
        };
        Grid.SetRow(contentGrid, 1);

        var inputGrid = new Grid
        {
            RowDefinitions =
            {
                new RowDefinition(GridLength.Auto),
                new RowDefinition(new GridLength(60)),
                new RowDefinition(GridLength.Star)
            },
            RowSpacing = 5,
            VerticalOptions = LayoutOptions.Fill
        };
        SetOrientationBinding(inputGrid, Grid.ColumnSpanProperty, "2", "1", nameScope);
        SetOrientationBinding(inputGrid, Grid.RowSpanProperty, "1", "2", nameScope);

        var dateTimeGrid = new Grid
        {
            ColumnDefinitions =
            {
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Star)
            },
            ColumnSpacing = 5
        };

        var datePicker = new PeltaVex.Controls.TallevioDatePickerField();
        datePicker.SetValue(Material.DatePickerField.AllowClearProperty, false);
        datePicker.SetValue(Material.InputField.CornerRadiusProperty, 5d);
        datePicker.SetBinding(Material.DatePickerField.DateProperty, new Binding("SelectedDate"));
        datePicker.SetBinding(Material.DatePickerField.MaximumDateProperty, new Binding("MaxSelectedDate"));
        datePicker.SetBinding(Material.DatePickerField.MinimumDateProperty, new Binding("MinSelectedDate"));
        datePicker.SetValue(Material.DatePickerField.TextColorProperty, Resource("FontDark"));
        datePicker.SetValue(Material.InputField.TitleProperty, AppResources.addprogress_date);
        datePicker.SetValue(Material.InputField.IconProperty, new FontImageSource
        {
            FontFamily = "MaterialDesignIcons",
            Glyph = "\uDB82\uDF67"
        });
        dateTimeGrid.Children.Add(datePicker);

        var timePicker = new Material.TimePickerField();
        timePicker.SetValue(Material.TimePickerField.AllowClearProperty, false);
        timePicker.SetValue(Material.InputField.CornerRadiusProperty, 5d);
        Grid.SetColumn(timePicker, 1);
        timePicker.SetValue(Material.TimePickerField.TextColorProperty, Resource("FontDark"));
        timePicker.SetBinding(Material.TimePickerField.TimeProperty, new Binding("SelectedTime"));
        timePicker.SetValue(Material.InputField.TitleProperty, AppResources.addprogress_time);
        timePicker.SetValue(Material.InputField.IconProperty, new FontImageSource
        {
            FontFamily = "MaterialDesignIcons",
            Glyph = "\uDB80\uDD50"
        });
        dateTimeGrid.Children.Add(timePicker);

        inputGrid.Children.Add(dateTimeGrid);

        var catchphrasePicker = new Material.PickerField();
        catchphrasePicker.SetValue(Material.PickerField.AllowClearProperty, false);
        catchphrasePicker.SetValue(Material.InputField.CornerRadiusProperty, 5d);
        Grid.SetRow(catchphrasePicker, 1);
        catchphrasePicker.SetValue(Material.InputField.FontAutoScalingEnabledProperty, true);
        catchphrasePicker.ItemDisplayBinding = new Binding("Designation");
        catchphrasePicker.SetBinding(Material.PickerField.ItemsSourceProperty, new Binding("CatchphraseList"));
        catchphrasePicker.SetBinding(Material.PickerField.SelectedItemProperty, new Binding("SelectedCatchphrase"));
        catchphrasePicker.SetValue(Material.PickerField.TextColorProperty, Resource("FontDark"));
        catchphrasePicker.SetValue(Material.InputField.TitleProperty, AppResources.dialog_addprogresscategorytitle);
        inputGrid.Children.Add(catchphrasePicker);

        var bricksBorder = new Border
        {
            StrokeThickness = 1,
            StrokeShape = new RoundRectangle { CornerRadius = new CornerRadius(5, 5, 5, 5) }
        };
        bricksBorder.SetValue(VisualElement.BackgroundColorProperty, Resource("ItemBackground"));
        Grid.SetRow(bricksBorder, 2);
        bricksBorder.SetValue(Border.StrokeProperty, Resource("Gray100"));
        bricksBorder.SetValue(VisualElement.StyleProperty, Resource("ListItemBorderStyle"));

        var bricksScrollView = new ScrollView
        {
            Padding = new Thickness(5)
        };

        var bricksLayout = new FlexLayout
        {
            AlignContent = FlexAlignContent.Start,
            AlignItems = FlexAlignItems.Start,
            Direction = FlexDirection.Row,
            HorizontalOptions = LayoutOptions.Fill,
            JustifyContent = FlexJustify.Start,
            VerticalOptions = LayoutOptions.Fill,
            Wrap = FlexWrap.Wrap
        };
        bricksLayout.SetBinding(BindableLayout.ItemsSourceProperty, new Binding("ProgressBricksList"));
        BindableLayout.SetItemTemplate(bricksLayout, new DataTemplate(LoadProgressBrickTemplate));

        bricksScrollView.Content = bricksLayout;
        bricksBorder.Content = bricksScrollView;
        inputGrid.Children.Add(bricksBorder);
        contentGrid.Children.Add(inputGrid);

        var textBorder = new Border
        {
            VerticalOptions = LayoutOptions.Fill
        };
        SetOrientationBinding(textBorder, Grid.ColumnProperty, "0", "1", nameScope);
        SetOrientationBinding(textBorder, Grid.ColumnSpanProperty, "2", "1", nameScope);
        SetOrientationBinding(textBorder, Grid.RowProperty, "1", "0", nameScope);
        SetOrientationBinding(textBorder, Grid.RowSpanProperty, "1", "2", nameScope);

        var textEditor = new Editor
        {
            MinimumHeightRequest = 100,
            Placeholder = AppResources.addprogressbricks_textarea
        };
        textEditor.SetBinding(InputView.MaxLengthProperty, new Binding("TextMaxLenght"));
        textEditor.SetBinding(Editor.TextProperty, new Binding("CurrentProgress.Text1"));
        textBorder.Content = textEditor;
        contentGrid.Children.Add(textBorder);

        mainGrid.Children.Add(contentGrid);

        var attachmentsButton = new Button
        {
            Margin = new Thickness(5, 0, 5, 5)
        };
        attachmentsButton.SetBinding(Button.CommandProperty, new Binding("ShowAttachmentsCommand"));
        Grid.SetRow(attachmentsButton, 2);
        attachmentsButton.SetBinding(VisualElement.IsVisibleProperty,
            new Binding("CurrentProgress.ImageCount", converter: new PeltaVex.Converters.VisibilityValueConverter()));
        attachmentsButton.SetValue(VisualElement.StyleProperty, Resource("BaseButtonStyle"));
        attachmentsButton.SetBinding(Button.TextProperty, new MultiBinding
        {
            StringFormat = "{0}: {1}",
            Bindings =
            {
                new Binding(".", source: AppResources.progress_attachments),
                new Binding("CurrentProgress.ImageCount")
            }
        });
        mainGrid.Children.Add(attachmentsButton);

        Content = mainGrid;
    }

    private static ImageButton CreateTitleButton(string commandPath, int column, string glyph)
    {
        var button = new ImageButton
        {
            Margin = new Thickness(5, 0),
            Padding = new Thickness(4),
            VerticalOptions = LayoutOptions.Center,
            WidthRequest = 40,
            Source = new FontImageSource
            {
                Color = Colors.White,
                FontFamily = "MaterialDesignIcons",
                Glyph = glyph,
                Size = 48
            }
        };
        button.SetBinding(ImageButton.CommandProperty, new Binding(commandPath));
        // Buttons go in columns 2 to 4, after the signature icon in column 1, and span both title
        // rows.
        Grid.SetColumn(button, column);
        Grid.SetRowSpan(button, 2);
        return button;
    }

    /// <summary>
    /// Makes a binding whose value depends on orientation. For example, inputGrid gets ColumnSpan
    /// "2" by default, so it sits above the editor across both columns. In landscape it gets "1",
    /// so it stays in the left column.
    /// </summary>
    private void SetOrientationBinding(BindableObject target, BindableProperty property, string defaultValue, string landscapeValue, Microsoft.Maui.Controls.Internals.INameScope nameScope)
    {
        var extension = new OnOrientationExtension
        {
            Default = defaultValue,
            Landscape = landscapeValue
        };
        // The service provider gives the extension the target object, the property and the name
        // scope, which XAML would normally supply.
        var serviceProvider = new Microsoft.Maui.Controls.Xaml.Internals.XamlServiceProvider();
        serviceProvider.Add(typeof(IProvideValueTarget),
            new Microsoft.Maui.Controls.Xaml.Internals.SimpleValueTargetProvider(
                new object[] { target, this },
                property,
                new Microsoft.Maui.Controls.Internals.INameScope[] { nameScope, nameScope, nameScope },
                this));
        target.SetBinding(property, ((IMarkupExtension<BindingBase>)extension).ProvideValue(serviceProvider));
    }

    private static object Resource(string key) => Application.Current.Resources[key];
}
