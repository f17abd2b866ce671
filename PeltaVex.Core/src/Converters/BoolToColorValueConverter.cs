/*
 * Maps a bound bool to a color for MvvmCross: false gives black (0,0,0) and true gives light gray
 * (187,187,187).
 */
using System;
using System.Globalization;

using MvvmCross.Plugin.Color;

namespace PeltaVex.Core.Converters
{
    public class BoolToColorValueConverter: MvxColorValueConverter
    {
       static readonly System.Drawing.Color BlackMvxColor = System.Drawing.Color.FromArgb(0, 0, 0);
       static readonly System.Drawing.Color GrayMvxColor = System.Drawing.Color.FromArgb(187, 187, 187);

        protected override System.Drawing.Color Convert(object value, object parameter, System.Globalization.CultureInfo culture)
        {
            // The value must be a boxed bool; null or any other type makes this unboxing cast
            // throw.
            if(!((bool)value))
            {
                return BlackMvxColor;
            }

            return GrayMvxColor;
        }
    }
}
