/*
 * Formats a day count as translated weeks and days: 10 becomes one week plus three days, with the
 * words fetched from TranslateHelper. ProvideValue supplies one cached instance per thread.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;
using Alsaren.Infrastructure.Utilities;

namespace Alsaren.Controls.Extensions
{
    [MarkupExtensionReturnType(typeof(IValueConverter))]
    public class DayToStringConverterExtension : MarkupExtension, IValueConverter
    {
        [System.ThreadStatic]
        private static DayToStringConverterExtension _converter;

        #region MarkupExtension
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _converter ?? (_converter = new DayToStringConverterExtension());
        }
        #endregion

        #region IValueConverter
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null)
            {
                int day = 0;
                // Parsing the string form accepts both int values and numeric text. Null or
                // non-numeric input yields an empty string.
                if (int.TryParse(value.ToString(), out day))
                {
                    int w = day/7;
                    int d = day%7;
                    string text = string.Empty;
                    // Each part appears only when it is positive. 14 gives only the week part, 3
                    // only the day part, and 0 or a negative count an empty string. For 10, both
                    // parts are appended one after the other with no separator.
                    if (w > 0)
                    {
                        text = string.Format("{0} {1}", w, TranslateHelper.Translate("Week"));
                    }
                    if (d > 0)
                    {
                        text += string.Format("{0} {1}", d, TranslateHelper.Translate("Day"));
                    }
                    return text;
                }
                return string.Empty;
            }
            return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
        #endregion
    }
}
