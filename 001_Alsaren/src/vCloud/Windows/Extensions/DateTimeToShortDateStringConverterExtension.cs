/*
 * Formats a bound DateTime as a year-month-day string with zero-padded month and day. A failed
 * cast is logged and falls back to the default DateTime. ProvideValue serves one static instance.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;
using Alsaren.IUS.Common.Log;

namespace vCloud.Windows.Extensions
{
    [MarkupExtensionReturnType(typeof(IValueConverter))]
    public class DateTimeToShortDateStringConverterExtension : MarkupExtension, IValueConverter
    {
        public static DateTimeToShortDateStringConverterExtension Converter { get; private set; }
        static DateTimeToShortDateStringConverterExtension() => Converter = new DateTimeToShortDateStringConverterExtension();

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            var converter = Converter;
            if (converter == null)
            {
                converter = new DateTimeToShortDateStringConverterExtension();
                Converter = converter;
            }

            return converter;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Stays at DateTime's default value when the cast below fails, so bad input renders
            // the default date string instead of throwing out of the binding.
            var time = new DateTime();

                try
                {
                    // A null or non-DateTime value makes this unboxing cast throw. The exception
                    // is logged and swallowed.
                    time = (DateTime)value;
                }
                catch (Exception ex)
                {
                    Logger.WriteLineError($"DateTimeToShortDateStringConverterExtension ex: {ex}");
                }

            // In this custom format "-" is a literal, so the separator does not change with
            // culture. Because no culture is passed, the current culture's calendar is used.
            return time.ToString("yyyy-MM-dd");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
