/*
 * Formats a report date from a multi-binding whose first value is the date and whose second is the
 * format string. Month and day names are in English unless the current UI language is Chinese.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;
using Alsaren.IUS.Common.Utilities;

namespace vCloud.Windows.Extensions
{
    [MarkupExtensionReturnType(typeof(IValueConverter))]
    public class ReportElementDateTimeFormatConverterExtension : MarkupExtension
    {
        private static DateTimeFormatConverter _converter;

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _converter ?? (_converter = new DateTimeFormatConverter());
        }

        private class DateTimeFormatConverter : IMultiValueConverter
        {
            public Object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
            {
                // At least one value is expected, and a null first value shows as empty text.
                if (values[0] == null)
                {
                    return String.Empty;
                }
                var isChinese = TranslateHelper.CurrentLanguage == "Chinese";
                if (values[0] is DateTime)
                {
                    var dt = (DateTime)values[0];
                    if ((values[1] as String) != null)
                    {
                        // For Chinese, the format uses the thread's current culture. Otherwise it
                        // uses en-US, so a format such as "MMMM" gives the English month name.
                        return isChinese ? dt.ToString((String)values[1]) : dt.ToString((String)values[1], new CultureInfo("en-US"));
                    }
                }
                // Any other case, such as a value that is not a DateTime or a missing or
                // non-string format, shows the current time in the full date, short time pattern
                // "f".
                return DateTime.Now.ToString("f");
            }

            public object[] ConvertBack(object value, Type[] targetTypes, object parameter,
                                        System.Globalization.CultureInfo culture)
            {
                throw new NotImplementedException();
            }
        }
    }
}
