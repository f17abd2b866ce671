/*
 * Builds the visual tree for one message item. An outer two-column grid holds, in its wider right
 * column, a bordered bubble with rounded corners. Inside the bubble is a two-row grid with a bold
 * label bound to the PushMessage Message property and a smaller label bound to its ShortDate
 * property. Colours and styles are looked up by key through a local resolver. The bindings read a
 * PushMessage from the item's binding context.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using PeltaVex.Core.Models.DataBase;
using System;
using System.Collections.Generic;

namespace PeltaVex.Resources.Styles;

public partial class DataTemplates : ResourceDictionary
{
	private sealed partial class MyMessageTemplate
	{
		internal object LoadDataTemplate()
		{
			// Resolves a resource key by checking root before the application's resources, so a
			// key in root wins over a same-named application entry. A key found in neither throws
			// KeyNotFoundException, so every key used below must exist in one of them.
			object FindResource(string key)
			{
				if (root != null && root.TryGetValue(key, out var value))
				{
					return value;
				}
				if (global::Microsoft.Maui.Controls.Application.Current != null && global::Microsoft.Maui.Controls.Application.Current.Resources.TryGetValue(key, out value))
				{
					return value;
				}
				throw new KeyNotFoundException($"StaticResource not found for key {key}");
			}

var itemGrid = new global::Microsoft.Maui.Controls.Grid();
// Widths of 1* and 3* give the bubble's column three quarters of the row; on a 400-unit row, 100
// units stay blank on the left.
itemGrid.ColumnDefinitions = new global::Microsoft.Maui.Controls.ColumnDefinitionCollection(new global::Microsoft.Maui.Controls.ColumnDefinition(global::Microsoft.Maui.GridLength.Star), new global::Microsoft.Maui.Controls.ColumnDefinition(new global::Microsoft.Maui.GridLength(3, global::Microsoft.Maui.GridUnitType.Star)));
itemGrid.Margin = new global::Microsoft.Maui.Thickness(0, 0, 0, 5);
var bubble = new global::Microsoft.Maui.Controls.Border();
bubble.SetValue(global::Microsoft.Maui.Controls.VisualElement.BackgroundColorProperty, FindResource("ItemBackground"));
bubble.SetValue(global::Microsoft.Maui.Controls.Grid.ColumnProperty, 1);
// End alignment pushes the bubble against the right edge instead of stretching it across the
// column.
bubble.SetValue(global::Microsoft.Maui.Controls.View.HorizontalOptionsProperty, global::Microsoft.Maui.Controls.LayoutOptions.End);
bubble.Margin = new global::Microsoft.Maui.Thickness(0, 2, 5, 2);
bubble.Padding = new global::Microsoft.Maui.Thickness(10);
bubble.SetValue(global::Microsoft.Maui.Controls.Border.StrokeProperty, FindResource("Gray100"));
bubble.StrokeThickness = 1;
// Local values set on the border, such as Margin, Padding and StrokeThickness, take precedence
// over any setters for the same properties in this style.
bubble.SetValue(global::Microsoft.Maui.Controls.VisualElement.StyleProperty, FindResource("ListItemBorderStyle"));
var bubbleShape = new global::Microsoft.Maui.Controls.Shapes.RoundRectangle();
// The arguments are top-left, top-right, bottom-left and bottom-right, so only the bottom-right
// corner stays square.
bubbleShape.CornerRadius = new global::Microsoft.Maui.CornerRadius(15, 15, 15, 0);
bubble.StrokeShape = bubbleShape;
var contentGrid = new global::Microsoft.Maui.Controls.Grid();
// The message row takes the remaining height and the date row sizes to its text.
contentGrid.RowDefinitions = new global::Microsoft.Maui.Controls.RowDefinitionCollection(new global::Microsoft.Maui.Controls.RowDefinition(global::Microsoft.Maui.GridLength.Star), new global::Microsoft.Maui.Controls.RowDefinition(global::Microsoft.Maui.GridLength.Auto));
contentGrid.SetValue(global::Microsoft.Maui.Controls.View.VerticalOptionsProperty, global::Microsoft.Maui.Controls.LayoutOptions.Center);
var messageLabel = new global::Microsoft.Maui.Controls.Label();
messageLabel.FontAttributes = global::Microsoft.Maui.Controls.FontAttributes.Bold;
messageLabel.SetValue(global::Microsoft.Maui.Controls.VisualElement.StyleProperty, FindResource("MediumLabelStyle"));
messageLabel.SetValue(global::Microsoft.Maui.Controls.Grid.RowProperty, 0);
messageLabel.SetValue(global::Microsoft.Maui.Controls.View.HorizontalOptionsProperty, global::Microsoft.Maui.Controls.LayoutOptions.Start);
messageLabel.HorizontalTextAlignment = global::Microsoft.Maui.TextAlignment.Start;
// The getter reports success only for a non-null source, so a null item yields default instead of
// a read. The handler pair watches for a change named Message on the item itself.
var messageBinding = new TypedBinding<PushMessage, string>(
	(PushMessage source) => { if (source != null) { return (source.Message, true); } return default; },
	(PushMessage source, string value) => { if (source != null) { source.Message = value; } },
	new[] { new Tuple<Func<PushMessage, object>, string>(source => source, "Message") });
messageLabel.SetBinding(global::Microsoft.Maui.Controls.Label.TextProperty, messageBinding);
messageLabel.SetValue(global::Microsoft.Maui.Controls.Label.TextColorProperty, FindResource("FontDark"));
messageLabel.SetValue(global::Microsoft.Maui.Controls.View.VerticalOptionsProperty, global::Microsoft.Maui.Controls.LayoutOptions.Center);
contentGrid.Children.Add(messageLabel);
var dateLabel = new global::Microsoft.Maui.Controls.Label();
dateLabel.SetValue(global::Microsoft.Maui.Controls.Grid.RowProperty, 1);
dateLabel.SetValue(global::Microsoft.Maui.Controls.View.HorizontalOptionsProperty, global::Microsoft.Maui.Controls.LayoutOptions.End);
dateLabel.Margin = new global::Microsoft.Maui.Thickness(10, 0, 0, 0);
dateLabel.SetValue(global::Microsoft.Maui.Controls.VisualElement.StyleProperty, FindResource("MicroLabelStyle"));
// A null setter makes this binding read-only; the date is never written back to the item.
var dateBinding = new TypedBinding<PushMessage, string>(
	(PushMessage source) => { if (source != null) { return (source.ShortDate, true); } return default; },
	null,
	new[] { new Tuple<Func<PushMessage, object>, string>(source => source, "ShortDate") });
dateLabel.SetBinding(global::Microsoft.Maui.Controls.Label.TextProperty, dateBinding);
dateLabel.SetValue(global::Microsoft.Maui.Controls.Label.TextColorProperty, FindResource("FontGray"));
dateLabel.SetValue(global::Microsoft.Maui.Controls.View.VerticalOptionsProperty, global::Microsoft.Maui.Controls.LayoutOptions.Center);
contentGrid.Children.Add(dateLabel);
bubble.Content = contentGrid;
itemGrid.Children.Add(bubble);
// The outer grid is the root of the returned item view.
return itemGrid;
		}
	}
}
