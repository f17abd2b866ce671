/*
 * Builds a picture-count label by prefixing the value with a localized word. It chooses the word
 * by exact match on CurrentCulture, not on the culture argument: German for de-DE, Italian for
 * it-IT, English otherwise.
 */
using System;
using System.Globalization;
using Prinonor.Common.Debugging;
using MvvmCross;
using MvvmCross.Converters;
using MvvmCross.Localization;
using PeltaVex.Core;

namespace PeltaVex.Droid.Converters
{
public class PictureTranslateConverter : MvxValueConverter
{
public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
{   
    if(CultureInfo.CurrentCulture.ToString() == "de-DE")
    {
        return "Bilder: " + value?.ToString();
    }
    else if(CultureInfo.CurrentCulture.ToString() == "it-IT")
    {
        return "Immagini: " + value?.ToString();
    }
    else
    {
        return "Pictures: " + value?.ToString();
    }
}
}
}
