using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using PeltaVex.Core.Models.DataBase;
using System;
using System.Collections.Generic;

namespace PeltaVex.Resources.Styles;

public partial class DataTemplates : ResourceDictionary
{
	private sealed partial class dt
	{
		internal object LoadDataTemplate()
		{
			// Looks in this dictionary first, then in the application's resources. A key found in
			// neither throws KeyNotFoundException while the template is being built, not when it
			// is drawn.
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

var __Grid0 = new global::Microsoft.Maui.Controls.Grid();
// The layout uses 1* and 3* columns, so the bubble's column is three quarters of the row. For
// example, a 400-wide row gives 100 and 300.
__Grid0.ColumnDefinitions = new global::Microsoft.Maui.Controls.ColumnDefinitionCollection(new global::Microsoft.Maui.Controls.ColumnDefinition(global::Microsoft.Maui.GridLength.Star), new global::Microsoft.Maui.Controls.ColumnDefinition(new global::Microsoft.Maui.GridLength(3, global::Microsoft.Maui.GridUnitType.Star)));
__Grid0.Margin = new global::Microsoft.Maui.Thickness(0, 0, 0, 5);
var __Border1 = new global::Microsoft.Maui.Controls.Border();
__Border1.SetValue(global::Microsoft.Maui.Controls.VisualElement.BackgroundColorProperty, FindResource("ItemBackground"));
__Border1.SetValue(global::Microsoft.Maui.Controls.Grid.ColumnProperty, 1);
// End alignment inside column 1 sizes the bubble to its content and pushes it to the right edge
// instead of stretching it.
__Border1.SetValue(global::Microsoft.Maui.Controls.View.HorizontalOptionsProperty, global::Microsoft.Maui.Controls.LayoutOptions.End);
__Border1.Margin = new global::Microsoft.Maui.Thickness(0, 2, 5, 2);
__Border1.Padding = new global::Microsoft.Maui.Thickness(10);
__Border1.SetValue(global::Microsoft.Maui.Controls.Border.StrokeProperty, FindResource("Gray100"));
__Border1.StrokeThickness = 1;
// The style is applied after the local colour and stroke values. In MAUI, local values take
// precedence over style setters, so the style cannot override those.
__Border1.SetValue(global::Microsoft.Maui.Controls.VisualElement.StyleProperty, FindResource("ListItemBorderStyle"));
var rr0 = new global::Microsoft.Maui.Controls.Shapes.RoundRectangle();
// The bottom-left corner radius is 0 while the other three are 15, which gives the speech-bubble
// tail.
rr0.CornerRadius = new global::Microsoft.Maui.CornerRadius(15, 15, 15, 0);
__Border1.StrokeShape = rr0;
var __Grid2 = new global::Microsoft.Maui.Controls.Grid();
// The message row takes the remaining height (Star) and the date row is sized to fit its content
// (Auto).
__Grid2.RowDefinitions = new global::Microsoft.Maui.Controls.RowDefinitionCollection(new global::Microsoft.Maui.Controls.RowDefinition(global::Microsoft.Maui.GridLength.Star), new global::Microsoft.Maui.Controls.RowDefinition(global::Microsoft.Maui.GridLength.Auto));
__Grid2.SetValue(global::Microsoft.Maui.Controls.View.VerticalOptionsProperty, global::Microsoft.Maui.Controls.LayoutOptions.Center);
var __Label3 = new global::Microsoft.Maui.Controls.Label();
__Label3.FontAttributes = global::Microsoft.Maui.Controls.FontAttributes.Bold;
__Label3.SetValue(global::Microsoft.Maui.Controls.VisualElement.StyleProperty, FindResource("MediumLabelStyle"));
__Label3.SetValue(global::Microsoft.Maui.Controls.Grid.RowProperty, 0);
__Label3.SetValue(global::Microsoft.Maui.Controls.View.HorizontalOptionsProperty, global::Microsoft.Maui.Controls.LayoutOptions.Start);
__Label3.HorizontalTextAlignment = global::Microsoft.Maui.TextAlignment.Start;
// Two-way binding: the getter returns (value, true) for a non-null item and default, meaning no
// value, for null. The setter writes Message back to the item only when it is non-null.
var bi4 = new TypedBinding<PushMessage, string>(
	(PushMessage source) => { if (source != null) { return (source.Message, true); } return default; },
	(PushMessage source, string value) => { if (source != null) { source.Message = value; } },
	new[] { new Tuple<Func<PushMessage, object>, string>(source => source, "Message") });
__Label3.SetBinding(global::Microsoft.Maui.Controls.Label.TextProperty, bi4);
__Label3.SetValue(global::Microsoft.Maui.Controls.Label.TextColorProperty, FindResource("FontDark"));
__Label3.SetValue(global::Microsoft.Maui.Controls.View.VerticalOptionsProperty, global::Microsoft.Maui.Controls.LayoutOptions.Center);
__Grid2.Children.Add(__Label3);
var __Label5 = new global::Microsoft.Maui.Controls.Label();
__Label5.SetValue(global::Microsoft.Maui.Controls.Grid.RowProperty, 1);
__Label5.SetValue(global::Microsoft.Maui.Controls.View.HorizontalOptionsProperty, global::Microsoft.Maui.Controls.LayoutOptions.End);
__Label5.Margin = new global::Microsoft.Maui.Thickness(10, 0, 0, 0);
__Label5.SetValue(global::Microsoft.Maui.Controls.VisualElement.StyleProperty, FindResource("MicroLabelStyle"));
// One-way binding, since no setter is passed, so the date is never written back. The handler tuple
// makes the label refresh when the item raises a change for ShortDate.
var bi6 = new TypedBinding<PushMessage, string>(
	(PushMessage source) => { if (source != null) { return (source.ShortDate, true); } return default; },
	null,
	new[] { new Tuple<Func<PushMessage, object>, string>(source => source, "ShortDate") });
__Label5.SetBinding(global::Microsoft.Maui.Controls.Label.TextProperty, bi6);
__Label5.SetValue(global::Microsoft.Maui.Controls.Label.TextColorProperty, FindResource("FontGray"));
__Label5.SetValue(global::Microsoft.Maui.Controls.View.VerticalOptionsProperty, global::Microsoft.Maui.Controls.LayoutOptions.Center);
__Grid2.Children.Add(__Label5);
__Border1.Content = __Grid2;
__Grid0.Children.Add(__Border1);
return __Grid0;
		}
	}
}
