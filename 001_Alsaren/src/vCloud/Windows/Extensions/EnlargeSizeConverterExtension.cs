/*
 * Scales a numeric bound value by 1.3, and passes null or non-numeric values through unchanged.
 * ProvideValue serves one static instance of this internal class.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

namespace vCloud.Windows.Extensions
{
    [MarkupExtensionReturnType(typeof(IValueConverter))]
    class EnlargeSizeConverterExtension: MarkupExtension, IValueConverter
    {
        public static EnlargeSizeConverterExtension Converter { get; private set; }
        static EnlargeSizeConverterExtension() => Converter = new EnlargeSizeConverterExtension();

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            var converter = Converter;
            if (converter == null)
            {
                converter = new EnlargeSizeConverterExtension();
                Converter = converter;
            }
            return converter;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value is parsed from its text, so any source type works. For example, 20 becomes
            // 26 and the string "15" becomes 19.5, both returned as double.
            if (value!=null&&double.TryParse(value.ToString(), out double val))
            {
                return val * 1.3;
            }

            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
