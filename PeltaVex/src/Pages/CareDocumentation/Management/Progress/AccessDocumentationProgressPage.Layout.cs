/*
 * Builds the page's whole visual tree in code rather than from XAML. The Shell title view holds
 * the client name and id, a signature tap area with a badge shown when signed, and three icon
 * buttons. The body stacks a heading, date and time pickers, a wrapping list of progress bricks, a
 * text editor and an attachments button. Every interactive element binds by path to commands and
 * properties on the binding context.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Controls.Xaml.Internals;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Layouts;
using PeltaVex.Controls;
using PeltaVex.Converters;
using PeltaVex.Core.Localization;
using PeltaVex.Infrastructure.MarkupExtensions;
using PeltaVex.Pages.Base;
using Material = UraniumUI.Material.Controls;

namespace PeltaVex.Pages.CareDocumentation.Management.Progress
{
    /// <summary>
    /// Страница ввода записи о ходе документации доступа клиента.
    /// </summary>
    public partial class AccessDocumentationProgressPage : TallevioContentPage
    {
        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="AccessDocumentationProgressPage"/>.
        /// </summary>
        public AccessDocumentationProgressPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The title view is attached to the Shell before the body is built, and Content is
        /// assigned only at the end, once the content grid is fully filled.
        /// </summary>
        private void InitializeComponent()
        {
            _accessDocumentationProgressPage = this;

            Shell.SetNavBarHasShadow(this, true);

            var backButtonBehavior = new BackButtonBehavior();
            backButtonBehavior.SetBinding(BackButtonBehavior.CommandProperty, new Binding("BackPressedCommand"));
            Shell.SetBackButtonBehavior(this, backButtonBehavior);

            // Заголовок страницы
            var titleGrid = new Grid
            {
                ColumnDefinitions = new ColumnDefinitionCollection(
                    new ColumnDefinition(GridLength.Star),
                    new ColumnDefinition(new GridLength(40)),
                    new ColumnDefinition(new GridLength(40)),
                    new ColumnDefinition(new GridLength(40)),
                    new ColumnDefinition(new GridLength(40))),
                ColumnSpacing = 7,
                RowDefinitions = new RowDefinitionCollection(
                    new RowDefinition(GridLength.Star),
                    new RowDefinition(GridLength.Auto))
            };

            var clientNameLabel = new Label
            {
                HorizontalOptions = LayoutOptions.Fill,
                HorizontalTextAlignment = TextAlignment.Start,
                Style = (Style)GetResource("Headline"),
                TextColor = Colors.White,
                VerticalOptions = LayoutOptions.Fill,
                MaxLines = 1,
                LineBreakMode = LineBreakMode.TailTruncation,
                VerticalTextAlignment = TextAlignment.End
            };
            Grid.SetRow(clientNameLabel, 0);
            clientNameLabel.SetBinding(Label.TextProperty, new Binding("CurrentClient.Fullname"));
            titleGrid.Children.Add(clientNameLabel);

            var clientIdLabel = new Label
            {
                FontAutoScalingEnabled = true,
                HorizontalOptions = LayoutOptions.Fill,
                HorizontalTextAlignment = TextAlignment.Start,
                Margin = new Thickness(0, 0, 0, 5),
                Style = (Style)GetResource("MicroLabelStyle"),
                TextColor = Colors.White,
                VerticalOptions = LayoutOptions.Fill,
                VerticalTextAlignment = TextAlignment.Start
            };
            Grid.SetRow(clientIdLabel, 1);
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

            var signedBadge = new Border
            {
                HeightRequest = 22,
                HorizontalOptions = LayoutOptions.End,
                Padding = new Thickness(3),
                StrokeThickness = 2,
                VerticalOptions = LayoutOptions.End,
                WidthRequest = 22,
                StrokeShape = new RoundRectangle { CornerRadius = new CornerRadius(10) }
            };
            signedBadge.SetValue(VisualElement.BackgroundColorProperty, GetResource("SecondaryGreen"));
            signedBadge.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsSigned"));
            signedBadge.SetValue(Border.StrokeProperty, GetResource("White"));
            var signedIcon = new FontImageSource
            {
                FontFamily = "MaterialDesignIcons",
                Glyph = "\uDB83\uDE1E",
                Size = 48
            };
            signedIcon.SetValue(FontImageSource.ColorProperty, GetResource("White"));
            signedBadge.Content = new Image { Source = signedIcon };
            signatureGrid.Children.Add(signedBadge);
            titleGrid.Children.Add(signatureGrid);

            titleGrid.Children.Add(CreateTitleButton("OpenMessengerCommand", 2, "\uDB85\uDF3E"));
            titleGrid.Children.Add(CreateTitleButton("AddDocumentCommand", 3, "\uDB86\uDE9E"));
            titleGrid.Children.Add(CreateTitleButton("DoneCommand", 4, "\uDB80\uDD2C"));

            Shell.SetTitleView(this, titleGrid);

            // Содержимое страницы
            var contentGrid = new Grid
            {
                Padding = new Thickness(5),
                RowDefinitions = new RowDefinitionCollection(
                    new RowDefinition(new GridLength(40)),
                    new RowDefinition(GridLength.Star),
                    new RowDefinition(GridLength.Auto)),
                RowSpacing = 5
            };

            var catchPhraseView = new ContentView
            {
                Margin = new Thickness(-5, -5, -5, 0),
                Content = new Label
                {
                    Style = (Style)GetResource("MainTitleLabelStyle"),
                    Text = AppResources.access_documentation_catch_phrase
                }
            };
            catchPhraseView.SetValue(VisualElement.BackgroundColorProperty, GetResource("PrimaryDark"));
            contentGrid.Children.Add(catchPhraseView);

            var mainGrid = new Grid
            {
                ColumnDefinitions = new ColumnDefinitionCollection(
                    new ColumnDefinition(GridLength.Star),
                    new ColumnDefinition(GridLength.Star)),
                ColumnSpacing = 5,
                RowDefinitions = new RowDefinitionCollection(
                    new RowDefinition(GridLength.Star),
                    new RowDefinition(GridLength.Star)),
                RowSpacing = 5
            };
            Grid.SetRow(mainGrid, 1);

            var selectionGrid = new Grid
            {
                RowDefinitions = new RowDefinitionCollection(
                    new RowDefinition(GridLength.Auto),
                    new RowDefinition(GridLength.Star)),
                RowSpacing = 5,
                VerticalOptions = LayoutOptions.Fill
            };
            SetOnOrientation(selectionGrid, Grid.ColumnSpanProperty, "2", "1");
            SetOnOrientation(selectionGrid, Grid.RowSpanProperty, "1", "2");

            var dateTimeGrid = new Grid
            {
                ColumnDefinitions = new ColumnDefinitionCollection(
                    new ColumnDefinition(GridLength.Star),
                    new ColumnDefinition(GridLength.Star)),
                ColumnSpacing = 5
            };

            var datePicker = new TallevioDatePickerField
            {
                InputTransparent = true,
                Title = AppResources.addprogress_date,
                Icon = new FontImageSource
                {
                    FontFamily = "MaterialDesignIcons",
                    Glyph = "\uDB82\uDF67"
                }
            };
            datePicker.SetValue(Material.DatePickerField.FontAutoScalingEnabledProperty, true);
            datePicker.SetValue(Material.DatePickerField.AllowClearProperty, false);
            datePicker.SetValue(Material.InputField.CornerRadiusProperty, 5d);
            datePicker.SetBinding(Material.DatePickerField.DateProperty, new Binding("SelectedDate"));
            datePicker.SetBinding(Material.DatePickerField.MaximumDateProperty, new Binding("MaxSelectedDate"));
            datePicker.SetBinding(Material.DatePickerField.MinimumDateProperty, new Binding("MinSelectedDate"));
            datePicker.SetValue(Material.DatePickerField.TextColorProperty, GetResource("FontDark"));
            dateTimeGrid.Children.Add(datePicker);

            var timePicker = new Material.TimePickerField
            {
                InputTransparent = true,
                Title = AppResources.addprogress_time,
                Icon = new FontImageSource
                {
                    FontFamily = "MaterialDesignIcons",
                    Glyph = "\uDB80\uDD50"
                }
            };
            timePicker.SetValue(Material.TimePickerField.AllowClearProperty, false);
            timePicker.SetValue(Material.InputField.CornerRadiusProperty, 5d);
            Grid.SetColumn(timePicker, 1);
            timePicker.SetValue(Material.TimePickerField.TextColorProperty, GetResource("FontDark"));
            timePicker.SetBinding(Material.TimePickerField.TimeProperty, new Binding("SelectedTime"));
            dateTimeGrid.Children.Add(timePicker);
            selectionGrid.Children.Add(dateTimeGrid);

            var bricksBorder = new Border
            {
                StrokeThickness = 1,
                Style = (Style)GetResource("ListItemBorderStyle"),
                StrokeShape = new RoundRectangle { CornerRadius = new CornerRadius(5) }
            };
            bricksBorder.SetValue(VisualElement.BackgroundColorProperty, GetResource("ItemBackground"));
            Grid.SetRow(bricksBorder, 1);
            bricksBorder.SetValue(Border.StrokeProperty, GetResource("Gray100"));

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
            BindableLayout.SetItemTemplate(bricksLayout, new DataTemplate(CreateProgressBrickView));

            bricksBorder.Content = new ScrollView
            {
                Padding = new Thickness(5),
                Content = bricksLayout
            };
            selectionGrid.Children.Add(bricksBorder);
            mainGrid.Children.Add(selectionGrid);

            var editorBorder = new Border
            {
                VerticalOptions = LayoutOptions.Fill
            };
            SetOnOrientation(editorBorder, Grid.ColumnProperty, "0", "1");
            SetOnOrientation(editorBorder, Grid.ColumnSpanProperty, "2", "1");
            SetOnOrientation(editorBorder, Grid.RowProperty, "1", "0");
            SetOnOrientation(editorBorder, Grid.RowSpanProperty, "1", "2");

            var progressEditor = new Editor
            {
                MinimumHeightRequest = 100,
                Placeholder = AppResources.addprogressbricks_textarea
            };
            progressEditor.SetBinding(InputView.MaxLengthProperty, new Binding("TextMaxLenght"));
            progressEditor.SetBinding(Editor.TextProperty, new Binding("CurrentProgress.Text1"));
            editorBorder.Content = progressEditor;
            mainGrid.Children.Add(editorBorder);
            contentGrid.Children.Add(mainGrid);

            var attachmentsButton = new Button
            {
                Margin = new Thickness(5, 0, 5, 5),
                Style = (Style)GetResource("BaseButtonStyle")
            };
            attachmentsButton.SetBinding(Button.CommandProperty, new Binding("ShowAttachmentsCommand"));
            Grid.SetRow(attachmentsButton, 2);
            attachmentsButton.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("CurrentProgress.ImageCount", converter: new VisibilityValueConverter()));
            var attachmentsText = new MultiBinding { StringFormat = "{0}: {1}" };
            attachmentsText.Bindings.Add(new Binding(".", source: AppResources.progress_attachments));
            attachmentsText.Bindings.Add(new Binding("CurrentProgress.ImageCount"));
            attachmentsButton.SetBinding(Button.TextProperty, attachmentsText);
            contentGrid.Children.Add(attachmentsButton);

            Content = contentGrid;
        }

        /// <summary>
        /// Each button spans both title rows, so it stays centred beside the stacked name and id
        /// labels.
        /// </summary>
        private static ImageButton CreateTitleButton(string commandPath, int column, string glyph)
        {
            var button = new ImageButton
            {
                Margin = new Thickness(5, 0),
                Padding = new Thickness(5),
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
            Grid.SetColumn(button, column);
            Grid.SetRowSpan(button, 2);
            return button;
        }

        private void SetOnOrientation(BindableObject target, BindableProperty property, string defaultValue, string landscapeValue)
        {
            var extension = new OnOrientationExtension
            {
                Default = defaultValue,
                Landscape = landscapeValue
            };
            // This supplies the value-target services the orientation extension would get from the
            // XAML parser. For example, the editor sits at column 0, row 1 with column span 2 by
            // default, and at column 1, row 0 with row span 2 in landscape.
            var serviceProvider = new XamlServiceProvider();
            var valueTarget = new SimpleValueTargetProvider(new object[] { target, this }, property, NameScope.GetNameScope(this));
            serviceProvider.Add(typeof(IProvideValueTarget), valueTarget);
            serviceProvider.Add(typeof(IReferenceProvider), valueTarget);
            serviceProvider.Add(typeof(IRootObjectProvider), valueTarget);
            target.SetBinding(property, ((IMarkupExtension<BindingBase>)extension).ProvideValue(serviceProvider));
        }

        /// <summary>
        /// Lookups run during construction, so Application.Current and these keys must exist before
        /// the page is created.
        /// </summary>
        private static object GetResource(string key) => Application.Current!.Resources[key];
    }
}
