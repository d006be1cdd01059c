/*
 * Truncates a bound number to an int for XAML bindings. The static constructor creates the shared
 * instance before first use, so ProvideValue normally just returns it.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

namespace vCloud.Windows.Extensions
{
    [MarkupExtensionReturnType(typeof(IValueConverter))]
    public class DoubleToIntConverterExtension : MarkupExtension, IValueConverter
    {
        public static DoubleToIntConverterExtension Converter { get; private set; }
        static DoubleToIntConverterExtension()
        {
            Converter = new DoubleToIntConverterExtension();
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null) return null;
            // The value goes through its text and double.Parse, which uses the current culture.
            // The cast then drops the fraction toward zero: 3.9 gives 3 and -2.5 gives -2. Text
            // that is not a number makes Parse throw FormatException.
            return (int)double.Parse(value.ToString());
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return Converter ?? (Converter = new DoubleToIntConverterExtension());
        }
    }
}
