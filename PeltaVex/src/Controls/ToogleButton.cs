/*
 * A button that flips its checked state on each click unless marked read-only, and paints its
 * background with one of two colors depending on that state. The checked state and both colors
 * each run UpdateState when they change, so the background follows whichever changed last. The
 * constructor never calls UpdateState, so the background keeps its own value until one of those
 * three properties first changes.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Graphics.Converters;
using System;

namespace PeltaVex.Controls
{
    public class ToogleButton: Button
    {
        //Toggle Status
        public static readonly BindableProperty IsCheckedProperty = BindableProperty.Create(nameof(IsChecked), typeof(bool), typeof(ToogleButton), false, BindingMode.TwoWay, null, (bindable, oldValue, newValue) =>
        {
            // The callback is static, so it casts the bindable back to the button to reach the
            // instance; it runs only when the stored value actually changes.
            if (bindable is ToogleButton b)
            {
                b.UpdateState();
            }
        }, null, null, null);

        public bool IsChecked
        {
            get => (bool)GetValue(IsCheckedProperty);
            set => SetValue(IsCheckedProperty, value);
        }

        //ReadOnly Status
        public static readonly BindableProperty IsReadOnlyProperty = BindableProperty.Create(nameof(IsReadOnly), typeof(bool), typeof(ToogleButton), default(bool), BindingMode.TwoWay, null, null, null, null, null);
        /// <summary>
        /// This only blocks clicks: IsChecked can still be set in code or by a binding, and with no
        /// change callback, switching it never repaints.
        /// </summary>
        public bool IsReadOnly
        {
            get => (bool)GetValue(IsReadOnlyProperty);
            set => SetValue(IsReadOnlyProperty, value);
        }
        //Default Color
        public static readonly BindableProperty DefaultBackgroundColorProperty = BindableProperty.Create(nameof(DefaultBackgroundColor), typeof(Color), typeof(ToogleButton), defaultValue:Colors.Transparent, BindingMode.TwoWay, null, (bindable, oldValue, newValue) =>
        {
            if (bindable is ToogleButton b)
            {
                b.UpdateState();
            }
        }, null, null, null);
        public Color DefaultBackgroundColor
        {
            get => (Color)GetValue(DefaultBackgroundColorProperty);
            set => SetValue(DefaultBackgroundColorProperty, value);
        }

        public static readonly BindableProperty ToogledBackgroundColorProperty = BindableProperty.Create(nameof(ToogledBackgroundColor), typeof(Color), typeof(ToogleButton), defaultValue:Colors.Transparent, BindingMode.TwoWay,null,(bindable, oldValue, newValue) =>
        {
            if (bindable is ToogleButton b)
            {
                b.UpdateState();
            }
        },null,null,null);
        public Color ToogledBackgroundColor
        {
            get => (Color)GetValue(ToogledBackgroundColorProperty);
            set => SetValue(ToogledBackgroundColorProperty, value);
        }

        public ToogleButton()
        {
            Clicked += ToogleButton_Clicked;
        }

        private void ToogleButton_Clicked(object sender, EventArgs e)
        {
            // Because IsChecked binds two-way, this flip also updates a bound source, and its
            // property callback repaints the background.
            if (!IsReadOnly) { IsChecked = !IsChecked; }
        }

        void UpdateState()
        {
            // For example, with IsChecked true and ToogledBackgroundColor red the background is
            // red; with both colors left at Transparent it stays transparent.
            BackgroundColor = IsChecked ? ToogledBackgroundColor : DefaultBackgroundColor;
        }
    }
}
