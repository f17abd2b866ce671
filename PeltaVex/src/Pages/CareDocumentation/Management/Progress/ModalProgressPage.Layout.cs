/*
 * Builds the whole page in code and attaches it through Shell and Content: a title bar that
 * becomes the Shell title view, and a body grid with a date/time and category selection area, a
 * wrapping list of items, a text editor and an attachments button. Every string binding path
 * resolves against the page's BindingContext, which BuildView never sets. Colours and styles come
 * through GetResource, which looks at the page's own resources first and then the application's.
 * SetOrientationBinding gives grid placement properties separate Default and Landscape values,
 * which lets the same two-by-two content grid rearrange its children.
 */
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Controls.Xaml.Internals;
using Microsoft.Maui.Layouts;
using PeltaVex.Controls;
using PeltaVex.Converters;
using PeltaVex.Core.Localization;
using PeltaVex.Core.ViewModels.CareDocumentation.Management.ProgressPages;
using PeltaVex.Infrastructure.MarkupExtensions;
using PeltaVex.Pages.Base;

namespace PeltaVex.Pages.CareDocumentation.Management.Progress;

public partial class ModalProgressPage : TallevioContentPage
{
    private void BuildView()
    {
        // These Shell attached properties act only when the page is shown inside a Shell. The back
        // button is both hidden and disabled, so the title bar gives no back navigation of its own
        // and leaving goes through the bound commands.
        Shell.SetNavBarHasShadow(this, false);
        Shell.SetNavBarIsVisible(this, true);
        Shell.SetBackButtonBehavior(this, new BackButtonBehavior { IsVisible = false, IsEnabled = false });

        // Title bar
        var titleGrid = new Grid
        {
            ColumnDefinitions =
            {
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(new GridLength(40)),
                new ColumnDefinition(new GridLength(40)),
                new ColumnDefinition(new GridLength(40))
            },
            ColumnSpacing = 7,
            Margin = new Thickness(-6, -6, -6, 0),
            Padding = new Thickness(10, 5),
            RowDefinitions =
            {
                new RowDefinition(GridLength.Star),
                new RowDefinition(GridLength.Auto)
            }
        };
        // SetValue takes object, so the untyped result of GetResource can be applied without a
        // cast to Color or Brush.
        titleGrid.SetValue(VisualElement.BackgroundColorProperty, GetResource("Primary"));

        // MaxLines 1 with tail truncation keeps a long name on a single line in the star column,
        // so it never pushes the icon columns aside.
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
        clientNameLabel.SetValue(VisualElement.StyleProperty, GetResource("Headline"));
        // The dotted path reads Fullname from the CurrentClient object. If CurrentClient is null
        // the binding produces no text rather than failing.
        clientNameLabel.SetBinding(Label.TextProperty, "CurrentClient.Fullname");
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
        clientIdLabel.SetValue(VisualElement.StyleProperty, GetResource("MicroLabelStyle"));
        clientIdLabel.SetBinding(Label.TextProperty, "CurrentClient.IdString");
        titleGrid.Children.Add(clientIdLabel);

        // Signature
        var signatureGrid = new Grid
        {
            Padding = new Thickness(5),
            VerticalOptions = LayoutOptions.Center,
            WidthRequest = 40
        };
        Grid.SetColumn(signatureGrid, 1);
        Grid.SetRowSpan(signatureGrid, 2);
        // The tap recognizer makes the whole 40-unit cell, padding included, run
        // OpenSignaturePadCommand.
        var signatureTap = new TapGestureRecognizer();
        signatureTap.SetBinding(TapGestureRecognizer.CommandProperty, "OpenSignaturePadCommand");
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

        // An 18 by 18 rounded badge anchored bottom-right by End alignment. A corner radius of 10
        // on an 18-unit box makes it fully round.
        var signatureRequiredBorder = new Border
        {
            HeightRequest = 18,
            HorizontalOptions = LayoutOptions.End,
            Padding = new Thickness(3),
            StrokeThickness = 2,
            VerticalOptions = LayoutOptions.End,
            WidthRequest = 18,
            StrokeShape = new RoundRectangle { CornerRadius = new CornerRadius(10) }
        };
        signatureRequiredBorder.SetValue(VisualElement.BackgroundColorProperty, GetResource("SecondaryOrange"));
        signatureRequiredBorder.SetValue(Border.StrokeProperty, GetResource("White"));
        // Only the IsSignatureRequired value controls this badge, and nothing here makes it
        // exclusive with the IsSigned badge.
        signatureRequiredBorder.SetBinding(VisualElement.IsVisibleProperty, "IsSignatureRequired");
        var signatureRequiredIcon = new FontImageSource
        {
            FontFamily = "MaterialDesignIcons",
            Glyph = "\uDB84\uDE38",
            Size = 36
        };
        signatureRequiredIcon.SetValue(FontImageSource.ColorProperty, GetResource("White"));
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
            StrokeShape = new RoundRectangle { CornerRadius = new CornerRadius(10) }
        };
        signedBorder.SetValue(VisualElement.BackgroundColorProperty, GetResource("SecondaryGreen"));
        // If IsSigned and IsSignatureRequired are both true, the two badges overlap. This one was
        // added later, so it draws on top.
        signedBorder.SetBinding(VisualElement.IsVisibleProperty, "IsSigned");
        signedBorder.SetValue(Border.StrokeProperty, GetResource("White"));
        var signedIcon = new FontImageSource
        {
            FontFamily = "MaterialDesignIcons",
            Glyph = "\uDB83\uDE1E",
            Size = 36
        };
        signedIcon.SetValue(FontImageSource.ColorProperty, GetResource("White"));
        signedBorder.Content = new Image { Source = signedIcon };
        signatureGrid.Children.Add(signedBorder);

        titleGrid.Children.Add(signatureGrid);

        // The ImageButton shows only a font glyph, so the command binding gives the icon its
        // behaviour. Both this button and the done button span the two title rows, which keeps
        // them centred vertically.
        var addDocumentButton = new ImageButton
        {
            Margin = new Thickness(5, 0),
            Padding = new Thickness(4),
            VerticalOptions = LayoutOptions.Center,
            WidthRequest = 40,
            Source = new FontImageSource
            {
                Color = Colors.White,
                FontFamily = "MaterialDesignIcons",
                Glyph = "\uDB86\uDE9E",
                Size = 48
            }
        };
        addDocumentButton.SetBinding(ImageButton.CommandProperty, "AddDocumentCommand");
        Grid.SetColumn(addDocumentButton, 2);
        Grid.SetRowSpan(addDocumentButton, 2);
        titleGrid.Children.Add(addDocumentButton);

        var doneButton = new ImageButton
        {
            Margin = new Thickness(5, 0),
            Padding = new Thickness(4),
            VerticalOptions = LayoutOptions.Center,
            WidthRequest = 40,
            Source = new FontImageSource
            {
                Color = Colors.White,
                FontFamily = "MaterialDesignIcons",
                Glyph = "\uDB80\uDD2C",
                Size = 48
            }
        };
        doneButton.SetBinding(ImageButton.CommandProperty, "DoneCommand");
        Grid.SetColumn(doneButton, 3);
        Grid.SetRowSpan(doneButton, 2);
        titleGrid.Children.Add(doneButton);

        // The title grid replaces the Shell navigation bar's title area. That is why the earlier
        // Shell calls leave the bar visible.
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
            Margin = new Thickness(-6, -6, -6, 0)
        };
        headerView.SetValue(VisualElement.BackgroundColorProperty, GetResource("PrimaryDark"));
        var headerLabel = new Label();
        headerLabel.SetValue(VisualElement.StyleProperty, GetResource("MainTitleLabelStyle"));
        // The header text is read from AppResources once, at build time, and is not bound.
        headerLabel.Text = AppResources.addprogressbricks_title;
        headerView.Content = headerLabel;
        mainGrid.Children.Add(headerView);

        // A two-by-two grid whose cells are claimed through orientation bindings. In the default
        // case the selection area fills row 0 across both columns and the editor fills row 1
        // across both. In landscape the selection area fills column 0 across both rows and the
        // editor fills column 1.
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

        // The rows hold the date and time pickers (auto height), the category picker (a fixed 60)
        // and the item list, which takes whatever height is left.
        var selectionGrid = new Grid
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
        // Passes "2" and "1" as the Default and Landscape column spans. The row span binding below
        // passes the reverse pair, so the selection area is wide in one case and tall in the
        // other.
        SetOrientationBinding(selectionGrid, Grid.ColumnSpanProperty, "2", "1");
        SetOrientationBinding(selectionGrid, Grid.RowSpanProperty, "1", "2");

        var dateTimeGrid = new Grid
        {
            ColumnDefinitions =
            {
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Star)
            },
            ColumnSpacing = 5
        };

        // With AllowClear false the user cannot empty the field. The minimum and maximum bindings
        // bound the range of dates that can be picked.
        var datePicker = new TallevioDatePickerField
        {
            AllowClear = false,
            Title = AppResources.addprogress_date,
            Icon = new FontImageSource
            {
                FontFamily = "MaterialDesignIcons",
                Glyph = "\uDB82\uDF67"
            }
        };
        datePicker.SetValue(UraniumUI.Material.Controls.DatePickerField.FontAutoScalingEnabledProperty, true);
        datePicker.SetBinding(UraniumUI.Material.Controls.DatePickerField.DateProperty, "SelectedDate");
        datePicker.SetBinding(UraniumUI.Material.Controls.DatePickerField.MaximumDateProperty, "MaxSelectedDate");
        datePicker.SetBinding(UraniumUI.Material.Controls.DatePickerField.MinimumDateProperty, "MinSelectedDate");
        datePicker.SetValue(UraniumUI.Material.Controls.DatePickerField.TextColorProperty, GetResource("FontDark"));
        dateTimeGrid.Children.Add(datePicker);

        var timePicker = new UraniumUI.Material.Controls.TimePickerField
        {
            AllowClear = false,
            Title = AppResources.addprogress_time,
            Icon = new FontImageSource
            {
                FontFamily = "MaterialDesignIcons",
                Glyph = "\uDB80\uDD50"
            }
        };
        Grid.SetColumn(timePicker, 1);
        timePicker.SetValue(UraniumUI.Material.Controls.TimePickerField.TextColorProperty, GetResource("FontDark"));
        timePicker.SetBinding(UraniumUI.Material.Controls.TimePickerField.TimeProperty, "SelectedTime");
        dateTimeGrid.Children.Add(timePicker);

        selectionGrid.Children.Add(dateTimeGrid);

        // ItemDisplayBinding shows each item's Designation property as its text. The chosen object
        // flows into SelectedCatchphrase.
        var catchphrasePicker = new UraniumUI.Material.Controls.PickerField
        {
            AllowClear = false,
            CornerRadius = 5,
            ItemDisplayBinding = new Binding("Designation"),
            Title = AppResources.dialog_addprogresscategorytitle
        };
        Grid.SetRow(catchphrasePicker, 1);
        catchphrasePicker.SetBinding(UraniumUI.Material.Controls.PickerField.ItemsSourceProperty, "CatchphraseList");
        catchphrasePicker.SetBinding(UraniumUI.Material.Controls.PickerField.SelectedItemProperty, "SelectedCatchphrase");
        catchphrasePicker.SetValue(UraniumUI.Material.Controls.PickerField.TextColorProperty, GetResource("FontDark"));
        selectionGrid.Children.Add(catchphrasePicker);

        var bricksBorder = new Border
        {
            StrokeThickness = 1,
            StrokeShape = new RoundRectangle { CornerRadius = new CornerRadius(5) }
        };
        // Values set directly through SetValue take precedence over setters from the style applied
        // below. So this background and stroke win even though the style is assigned afterwards.
        bricksBorder.SetValue(VisualElement.BackgroundColorProperty, GetResource("ItemBackground"));
        Grid.SetRow(bricksBorder, 2);
        bricksBorder.SetValue(Border.StrokeProperty, GetResource("Gray100"));
        bricksBorder.SetValue(VisualElement.StyleProperty, GetResource("ListItemBorderStyle"));

        var bricksScrollView = new ScrollView
        {
            Padding = new Thickness(5)
        };

        // Row direction with Wrap lays the items out left to right and starts a new line when the
        // width runs out. AlignContent Start keeps the lines packed at the top rather than spread
        // over the height.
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
        // BindableLayout builds one child per element of ProgressBricksList, creating each one
        // through LoadProgressBrickTemplate, and rebuilds the children when the source collection
        // changes.
        bricksLayout.SetBinding(BindableLayout.ItemsSourceProperty, "ProgressBricksList");
        BindableLayout.SetItemTemplate(bricksLayout, new DataTemplate(LoadProgressBrickTemplate));

        // Inside the vertical ScrollView the wrapped lines can grow taller than the star row and
        // are scrolled, not clipped.
        bricksScrollView.Content = bricksLayout;
        bricksBorder.Content = bricksScrollView;
        selectionGrid.Children.Add(bricksBorder);
        contentGrid.Children.Add(selectionGrid);

        var textBorder = new Border
        {
            VerticalOptions = LayoutOptions.Fill
        };
        // Four orientation bindings place the editor. In the default case that is column 0, span
        // 2, row 1, span 1, which is the bottom row. In landscape it is column 1, span 1, row 0,
        // span 2, which is the right column.
        SetOrientationBinding(textBorder, Grid.ColumnProperty, "0", "1");
        SetOrientationBinding(textBorder, Grid.ColumnSpanProperty, "2", "1");
        SetOrientationBinding(textBorder, Grid.RowProperty, "1", "0");
        SetOrientationBinding(textBorder, Grid.RowSpanProperty, "1", "2");

        var textEditor = new Editor
        {
            MinimumHeightRequest = 100,
            Placeholder = AppResources.addprogressbricks_textarea
        };
        // MaxLength is bound, so the limit comes from the view model's TextMaxLenght value as it
        // stands.
        textEditor.SetBinding(InputView.MaxLengthProperty, "TextMaxLenght");
        // Editor.Text binds two ways by default, so typed text is written back into
        // CurrentProgress.Text1.
        textEditor.SetBinding(Editor.TextProperty, "CurrentProgress.Text1");
        textBorder.Content = textEditor;
        contentGrid.Children.Add(textBorder);

        mainGrid.Children.Add(contentGrid);

        var attachmentsButton = new Button
        {
            Margin = new Thickness(5, 0, 5, 5)
        };
        attachmentsButton.SetBinding(Button.CommandProperty, "ShowAttachmentsCommand");
        Grid.SetRow(attachmentsButton, 2);
        // Visibility is derived from ImageCount through VisibilityValueConverter, which lets the
        // count decide whether the button shows at all.
        attachmentsButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("CurrentProgress.ImageCount", converter: new VisibilityValueConverter()));
        attachmentsButton.SetValue(VisualElement.StyleProperty, GetResource("BaseButtonStyle"));
        // The first inner binding uses the localized label itself as its source, with path "."
        // meaning the whole source. With the label "Attachments" and an ImageCount of 3, the text
        // reads "Attachments: 3". The label part is fixed when the page is built.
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

        // Content is assigned last, so the page receives an already complete tree.
        Content = mainGrid;
    }

    /// <summary>
    /// TryGetValue on the page's dictionary also searches its merged dictionaries. A key found
    /// nowhere there falls through to the application's indexer, which fails on an unknown key. So
    /// every key used in BuildView must exist in one of the two places, and Application.Current
    /// must be set.
    /// </summary>
    private object GetResource(string key)
    {
        if (Resources.TryGetValue(key, out var value))
        {
            return value;
        }
        return Application.Current.Resources[key];
    }

    private void SetOrientationBinding(BindableObject target, BindableProperty property, string defaultValue, string landscapeValue)
    {
        // The Default and Landscape strings are handed to the markup extension unchanged.
        var extension = new OnOrientationExtension
        {
            Default = defaultValue,
            Landscape = landscapeValue
        };
        // The service provider stands in for the context a XAML parser would supply.
        // IProvideValueTarget reports the target object, with this page as its parent, and the
        // property being set, so the extension can resolve as if it were written in markup.
        var serviceProvider = new XamlServiceProvider();
        serviceProvider.Add(typeof(IProvideValueTarget), new SimpleValueTargetProvider(new object[] { target, this }, property, (INameScope[])null, this));
        // Casting to IMarkupExtension<BindingBase> means the extension returns a binding rather
        // than a fixed value. It is applied with SetBinding, so the property keeps following
        // whatever that binding yields.
        target.SetBinding(property, ((IMarkupExtension<BindingBase>)extension).ProvideValue(serviceProvider));
    }
}
