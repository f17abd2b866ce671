/*
 * Builds a rounded, bordered box whose top row is a coloured title bar and whose lower row holds
 * the section's content. The bar and body are built once in the constructor. The TitleContent and
 * BorderContent properties only forward each new value into two inner ContentViews. Title,
 * SubTitle and TitleBackground reach the bar through bindings whose source is the control itself.
 * Because BorderContent is the content property, child elements written inside the control in XAML
 * land in the body, while Content keeps the whole frame.
 */
using Microsoft.Maui.Controls.Shapes;

namespace PeltaVex.Controls
{
    /// <summary>
    /// A framed section with a title bar (Title, SubTitle on the right, or TitleContent instead) and
    /// the section's content below it (BorderContent, the content property).
    /// </summary>
    [ContentProperty(nameof(BorderContent))]
    public class TitledBorder : ContentView
    {
        public static readonly BindableProperty TitleProperty = BindableProperty.Create(
            nameof(Title), typeof(string), typeof(TitledBorder));

        public static readonly BindableProperty SubTitleProperty = BindableProperty.Create(
            nameof(SubTitle), typeof(string), typeof(TitledBorder));

        /// <summary>
        /// Each change replaces the inner slot's content; a null value empties the slot.
        /// </summary>
        public static readonly BindableProperty TitleContentProperty = BindableProperty.Create(
            nameof(TitleContent), typeof(View), typeof(TitledBorder), propertyChanged: (b, _, v) => ((TitledBorder)b)._titleContent.Content = (View)v);

        public static readonly BindableProperty BorderContentProperty = BindableProperty.Create(
            nameof(BorderContent), typeof(View), typeof(TitledBorder), propertyChanged: (b, _, v) => ((TitledBorder)b)._borderContent.Content = (View)v);

        /// <summary>
        /// The title bar shows this blue unless TitleBackground is set.
        /// </summary>
        public static readonly BindableProperty TitleBackgroundProperty = BindableProperty.Create(
            nameof(TitleBackground), typeof(Color), typeof(TitledBorder), Color.FromArgb("#00A5D4"));

        /// <summary>
        /// Fixed slots in the frame that the two content properties fill, so setting them never
        /// rebuilds the frame.
        /// </summary>
        private readonly ContentView _titleContent = new();
        private readonly ContentView _borderContent = new();

        public TitledBorder()
        {
            var title = new Label { FontAttributes = FontAttributes.Bold, TextColor = Colors.White, VerticalOptions = LayoutOptions.Center };
            // The source is the control, not the BindingContext, so Title keeps working whatever
            // the page binds the control to.
            title.SetBinding(Label.TextProperty, new Binding(nameof(Title), source: this));
            var subTitle = new Label { TextColor = Colors.White, HorizontalOptions = LayoutOptions.End, VerticalOptions = LayoutOptions.Center };
            subTitle.SetBinding(Label.TextProperty, new Binding(nameof(SubTitle), source: this));

            var titleBar = new Grid
            {
                ColumnDefinitions = { new ColumnDefinition(GridLength.Star), new ColumnDefinition(GridLength.Auto) },
                Padding = new Thickness(10, 5),
            };
            titleBar.SetBinding(BackgroundColorProperty, new Binding(nameof(TitleBackground), source: this));
            titleBar.Add(title);
            titleBar.Add(subTitle, 1);
            // Added at column 0 and spread over both columns, so a TitleContent lies over the
            // title and subtitle labels rather than beside them; the labels stay in the bar.
            titleBar.Add(_titleContent);
            Grid.SetColumnSpan(_titleContent, 2);

            Content = new Border
            {
                Padding = 0,
                StrokeThickness = 1,
                Stroke = Color.FromArgb("#E1E1E1"),
                StrokeShape = new RoundRectangle { CornerRadius = new CornerRadius(5) },
                Content = new VerticalStackLayout { titleBar, _borderContent },
            };
        }

        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        public string SubTitle
        {
            get => (string)GetValue(SubTitleProperty);
            set => SetValue(SubTitleProperty, value);
        }

        public View TitleContent
        {
            get => (View)GetValue(TitleContentProperty);
            set => SetValue(TitleContentProperty, value);
        }

        public View BorderContent
        {
            get => (View)GetValue(BorderContentProperty);
            set => SetValue(BorderContentProperty, value);
        }

        public Color TitleBackground
        {
            get => (Color)GetValue(TitleBackgroundProperty);
            set => SetValue(TitleBackgroundProperty, value);
        }
    }
}
