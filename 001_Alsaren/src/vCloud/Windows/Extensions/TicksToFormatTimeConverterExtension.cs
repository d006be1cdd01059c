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

            // Parses as double, then truncates to whole seconds; ToString gives "[d.]hh:mm:ss",
            // so no fraction is shown. A value of a day or more keeps the time after the
            // day count, for example "1.02:03:04". Text that does
            // not parse throws.
            return TimeSpan.FromTicks((long)double.Parse(value.ToString()) / TimeSpan.TicksPerSecond * TimeSpan.TicksPerSecond).ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
