/*
 * Converts a bound number into a bool that is true only when the value is a positive int.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

namespace vCloud.Windows.Extensions
{
    [MarkupExtensionReturnType(typeof(IValueConverter))]
    internal class NumberToBoolConvertExtension : MarkupExtension, IValueConverter
    {
        public NumberToBoolConvertExtension Converter { get; private set; }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // Converter is an instance property, so each instance that XAML creates makes and
            // keeps its own converter rather than sharing one.
            return Converter ?? (Converter = new NumberToBoolConvertExtension());
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only a boxed int is tested. Example: 3 gives true, while 0 or -1 give false. A long,
            // a double or a numeric string gives false even when positive.
            if (value is int)
            {
                int intValue = (int)value;
                return intValue > 0;
            }
            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
