using System.Collections;
using System.Globalization;

namespace PeltaVex.Converters;

/// <summary>
/// Base of the app's one-way converters: usable as a resource and as a markup extension
/// ({converters:X}).
/// </summary>
[AcceptEmptyServiceProvider]
public abstract class BaseValueConverter : IValueConverter, IMarkupExtension<IValueConverter>
{
    public abstract object Convert(object value, Type targetType, object parameter, CultureInfo culture);

    public virtual object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
        throw new NotSupportedException();

    public IValueConverter ProvideValue(IServiceProvider serviceProvider) => this;

    object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => this;

    /// <summary>
    /// Whether a value is worth showing: not null, not blank, not zero, not false, not an empty list.
    /// </summary>
    protected static bool HasValue(object value) => value switch
    {
        null => false,
        string text => !string.IsNullOrWhiteSpace(text),
        bool flag => flag,
        int number => number != 0,
        long number => number != 0,
        double number => number != 0 && !double.IsNaN(number),
        float number => number != 0 && !float.IsNaN(number),
        decimal number => number != 0,
        ICollection collection => collection.Count > 0,
        _ => true,
    };

    /// <summary>
    /// A colour of the app's resources (Colors.xaml), or the fallback while there is no app.
    /// </summary>
    protected static Color AppColor(string key, Color fallback) =>
        Application.Current?.Resources.TryGetValue(key, out var value) == true && value is Color color ? color : fallback;
}

/// <summary>
/// Base of the app's multi-value converters: usable as a resource and as a markup extension.
/// </summary>
[AcceptEmptyServiceProvider]
public abstract class BaseMultiValueConverter : IMultiValueConverter, IMarkupExtension<IMultiValueConverter>
{
    public abstract object Convert(object[] values, Type targetType, object parameter, CultureInfo culture);

    public virtual object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture) =>
        throw new NotSupportedException();

    public IMultiValueConverter ProvideValue(IServiceProvider serviceProvider) => this;

    object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => this;
}
