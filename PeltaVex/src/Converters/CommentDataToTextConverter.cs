using System.Globalization;

namespace PeltaVex.Converters;

/// <summary>
/// The user's comment of a service comment stored as "part|part|part|comment" (the timespan
/// popup's format): the text after the third '|'; a comment without '|' is shown as it is.
/// </summary>
public class CommentDataToTextConverter : BaseValueConverter
{
    public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value is not string text)
        {
            return string.Empty;
        }

        var parts = text.Split('|', 4);
        return parts.Length == 4 ? parts[3] : text;
    }
}
