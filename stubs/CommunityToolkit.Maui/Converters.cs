// Stand-in for CommunityToolkit.Maui's converters (the package is not served here), written from
// the app's calls only: InvertedBoolConverter, IsStringNotNullOrEmptyConverter, IntToBoolConverter,
// IsNotNullConverter and VariableMultiValueConverter (ConditionType) are used as XAML resources, as
// markup extensions ({toolkit:InvertedBoolConverter}) and from code (new InvertedBoolConverter()).
// Each is a converter that is also a markup extension providing itself.
using System.Globalization;

namespace CommunityToolkit.Maui.Converters
{
    /// <summary>
    /// A value converter usable as a markup extension.
    /// </summary>
    [AcceptEmptyServiceProvider]
    public abstract class BaseConverter : IValueConverter, IMarkupExtension<IValueConverter>
    {
        public abstract object Convert(object value, Type targetType, object parameter, CultureInfo culture);

        public virtual object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
            throw new NotSupportedException($"{GetType().Name} converts one way only.");

        public IValueConverter ProvideValue(IServiceProvider serviceProvider) => this;

        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => this;
    }

    /// <summary>
    /// A multi-value converter usable as a markup extension.
    /// </summary>
    [AcceptEmptyServiceProvider]
    public abstract class BaseMultiConverter : IMultiValueConverter, IMarkupExtension<IMultiValueConverter>
    {
        public abstract object Convert(object[] values, Type targetType, object parameter, CultureInfo culture);

        public virtual object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture) =>
            throw new NotSupportedException($"{GetType().Name} converts one way only.");

        public IMultiValueConverter ProvideValue(IServiceProvider serviceProvider) => this;

        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => this;
    }

    /// <summary>
    /// true ⇄ false (a value that is not a bool counts as false).
    /// </summary>
    public class InvertedBoolConverter : BaseConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
            !(value is bool flag && flag);

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
            !(value is bool flag && flag);
    }

    /// <summary>
    /// True for a string with at least one character.
    /// </summary>
    public class IsStringNotNullOrEmptyConverter : BaseConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
            value is string text && !string.IsNullOrEmpty(text);
    }

    /// <summary>
    /// A whole number to bool: 0 is false, anything else true (back: true is 1, false 0).
    /// </summary>
    public class IntToBoolConverter : BaseConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value switch
        {
            null => false,
            int number => number != 0,
            long number => number != 0,
            short number => number != 0,
            byte number => number != 0,
            string text when int.TryParse(text, NumberStyles.Integer, culture, out var number) => number != 0,
            IConvertible convertible => System.Convert.ToInt64(convertible, culture) != 0,
            _ => false,
        };

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
            value is bool flag && flag ? 1 : 0;
    }

    /// <summary>
    /// True for any value but null.
    /// </summary>
    public class IsNotNullConverter : BaseConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value != null;
    }

    public enum MultiValueConverterConditionType
    {
        /// <summary>No value is true.</summary>
        None,

        /// <summary>Every value is true.</summary>
        All,

        /// <summary>At least one value is true.</summary>
        Any,

        /// <summary>Exactly Count values are true.</summary>
        Exact,

        /// <summary>More than Count values are true.</summary>
        GreaterThan,

        /// <summary>Fewer than Count values are true.</summary>
        LessThan,
    }

    /// <summary>
    /// Counts the true values (a value that is not a bool counts as false) and compares the
    /// count as ConditionType says.
    /// </summary>
    public class VariableMultiValueConverter : BaseMultiConverter
    {
        public MultiValueConverterConditionType ConditionType { get; set; } = MultiValueConverterConditionType.None;

        public int Count { get; set; }

        public override object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values == null || values.Length == 0)
            {
                return false;
            }
            var trueCount = values.Count(v => v is bool flag && flag);
            return ConditionType switch
            {
                MultiValueConverterConditionType.All => trueCount == values.Length,
                MultiValueConverterConditionType.Any => trueCount > 0,
                MultiValueConverterConditionType.Exact => trueCount == Count,
                MultiValueConverterConditionType.GreaterThan => trueCount > Count,
                MultiValueConverterConditionType.LessThan => trueCount < Count,
                _ => trueCount == 0,
            };
        }

        /// <summary>
        /// For All, true gives true to every binding; otherwise nothing is written back.
        /// </summary>
        public override object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            if (value is bool flag && flag && ConditionType == MultiValueConverterConditionType.All)
            {
                return targetTypes.Select(_ => (object)true).ToArray();
            }
            return null;
        }
    }
}
