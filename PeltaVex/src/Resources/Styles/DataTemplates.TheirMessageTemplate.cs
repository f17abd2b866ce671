namespace PeltaVex.Resources.Styles {
    using System;
    using Microsoft.Maui;
    using Microsoft.Maui.Controls;
    using Microsoft.Maui.Controls.Internals;
    using Microsoft.Maui.Controls.Shapes;
    using PeltaVex.Core.Models.DataBase;

    public partial class DataTemplates : global::Microsoft.Maui.Controls.ResourceDictionary {

        private sealed partial class TheirMessageTemplate {

            /// <summary>
            /// Builds one bubble for a message from the other side: it is left-aligned, and the
            /// right part of the row stays empty.
            /// </summary>
            internal object LoadDataTemplate() {
                var itemGrid = new Grid();
                // A 3*:1* split gives the bubble's column three quarters of the row; for example,
                // 400 wide leaves 300 for the bubble and 100 empty.
                itemGrid.ColumnDefinitions = new ColumnDefinitionCollection(
                    new ColumnDefinition(new GridLength(3d, GridUnitType.Star)),
                    new ColumnDefinition(GridLength.Star));
                itemGrid.Margin = new Thickness(0d, 0d, 0d, 5d);

                var bubble = new Border();
                bubble.SetValue(VisualElement.BackgroundColorProperty, FindResource("Primary"));
                bubble.HorizontalOptions = LayoutOptions.Start;
                bubble.Margin = new Thickness(5d, 2d, 0d, 2d);
                bubble.Padding = new Thickness(10d);
                bubble.SetValue(Border.StrokeProperty, FindResource("Gray100"));
                bubble.StrokeThickness = 1d;
                // The style is applied after the local values. Values set directly on the element
                // outrank style setters, so those values stay.
                bubble.SetValue(VisualElement.StyleProperty, FindResource("ListItemBorderStyle"));
                // Corners are top-left, top-right, bottom-left, bottom-right, so only the
                // bottom-left corner is square.
                bubble.StrokeShape = new RoundRectangle { CornerRadius = new CornerRadius(15d, 15d, 0d, 15d) };

                var contentGrid = new Grid();
                Grid.SetColumn(contentGrid, 1);
                contentGrid.RowDefinitions = new RowDefinitionCollection(
                    new RowDefinition(GridLength.Star),
                    new RowDefinition(GridLength.Auto));
                contentGrid.VerticalOptions = LayoutOptions.Center;

                var messageLabel = new Label();
                messageLabel.FontAttributes = FontAttributes.Bold;
                Grid.SetRow(messageLabel, 0);
                messageLabel.HorizontalOptions = LayoutOptions.Start;
                messageLabel.HorizontalTextAlignment = TextAlignment.Start;
                messageLabel.SetValue(VisualElement.StyleProperty, FindResource("MediumLabelStyle"));
                // For a null item the getter returns (null, false), which tells the binding there
                // is no value instead of showing null. The handler entry makes the binding follow
                // PropertyChanged for "Message" on the item.
                messageLabel.SetBinding(Label.TextProperty, new TypedBinding<PushMessage, string>(
                    GetMessage,
                    SetMessage,
                    new[] { new Tuple<Func<PushMessage, object>, string>(GetMessageSource, "Message") }));
                messageLabel.SetValue(Label.TextColorProperty, FindResource("FontWhite"));
                messageLabel.VerticalOptions = LayoutOptions.Center;
                contentGrid.Children.Add(messageLabel);

                var dateLabel = new Label();
                Grid.SetRow(dateLabel, 1);
                dateLabel.HorizontalOptions = LayoutOptions.End;
                dateLabel.Margin = new Thickness(10d, 0d, 0d, 0d);
                dateLabel.SetValue(VisualElement.StyleProperty, FindResource("MicroLabelStyle"));
                // No setter is given, so this binding can only read ShortDate.
                dateLabel.SetBinding(Label.TextProperty, new TypedBinding<PushMessage, string>(
                    GetShortDate,
                    null,
                    new[] { new Tuple<Func<PushMessage, object>, string>(GetShortDateSource, "ShortDate") }));
                dateLabel.SetValue(Label.TextColorProperty, FindResource("FontWhite"));
                dateLabel.VerticalOptions = LayoutOptions.Center;
                contentGrid.Children.Add(dateLabel);

                bubble.Content = contentGrid;
                itemGrid.Children.Add(bubble);
                return itemGrid;
            }

            /// <summary>
            /// Searches parentValues in their order, then root, then the application's resources.
            /// Unlike the page lookup, which returns null, a missing key throws, so the template
            /// fails to build.
            /// </summary>
            private object FindResource(string key) {
                object value;
                if (parentValues != null) {
                    foreach (var parent in parentValues) {
                        // A parent that is neither a dictionary nor a visual element is skipped.
                        var resources = parent as ResourceDictionary ?? (parent as VisualElement)?.Resources;
                        if (resources != null && resources.TryGetValue(key, out value))
                            return value;
                    }
                }
                if (root != null && root.TryGetValue(key, out value))
                    return value;
                if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
                    return value;
                throw new InvalidOperationException("StaticResource not found for key " + key);
            }

            private static ValueTuple<string, bool> GetMessage(PushMessage message) {
                if (message != null) {
                    return new ValueTuple<string, bool>(message.Message, true);
                }
                return default(ValueTuple<string, bool>);
            }

            private static void SetMessage(PushMessage message, string value) {
                if (message != null) {
                    message.Message = value;
                }
            }

            /// <summary>
            /// The source is the item itself, so change notifications are taken from the
            /// PushMessage.
            /// </summary>
            private static object GetMessageSource(PushMessage message) {
                return message;
            }

            private static ValueTuple<string, bool> GetShortDate(PushMessage message) {
                if (message != null) {
                    return new ValueTuple<string, bool>(message.ShortDate, true);
                }
                return default(ValueTuple<string, bool>);
            }

            private static object GetShortDateSource(PushMessage message) {
                return message;
            }
        }
    }
}
