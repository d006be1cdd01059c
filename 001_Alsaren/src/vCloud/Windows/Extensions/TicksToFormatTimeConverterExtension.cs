using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

namespace vCloud.Windows.Extensions
{
    [MarkupExtensionReturnType(typeof(IValueConverter))]
    public class TicksToFormatTimeConverterExtension : MarkupExtension, IValueConverter
    {
        public static TicksToFormatTimeConverterExtension Converter { get; private set; }

        static TicksToFormatTimeConverterExtension()
        {
            Converter = new TicksToFormatTimeConverterExtension();
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            var tmpConverter = Converter;
            if (tmpConverter == null)
            {
                tmpConverter = new TicksToFormatTimeConverterExtension();
                Converter = tmpConverter;
            }

            return tmpConverter;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return null;
            }

            // Parses as double, then truncates to ticks; ToString gives "[d.]hh:mm:ss[.fffffff]",
            // so splitting on '.' drops the fraction. A value of a day or more also loses
            // everything after the day count, for example "1.02:03:04" becomes "1". Text that does
            // not parse throws.
            return TimeSpan.FromTicks((long)double.Parse(value.ToString())).ToString().Split('.')[0];
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
