/*
 * Converts between DateTime and the short-date text of the current UI culture; the converter's
 * culture argument is ignored in both directions. Errors are logged instead of thrown.
 * ProvideValue hands out one cached instance per thread.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;
using Alsaren.Infrastructure;

namespace Alsaren.Controls.Extensions
{
    /// <summary>
    /// 时间类型转换 
    /// </summary>
    public class DateTimeConverterExtension : MarkupExtension, IValueConverter
    {
        [System.ThreadStatic]
        private static DateTimeConverterExtension _converter;

        #region MarkupExtension
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _converter ?? (_converter = new DateTimeConverterExtension());
        }
        #endregion

        #region IValueConverter
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null or non-DateTime value is replaced by default(DateTime), so it displays as the
            // earliest representable date instead of failing.
            DateTime dateTime = value is DateTime
                                    ? (DateTime) value
                                    : new DateTime();
            try
            {
                return dateTime.ToString(CultureInfo.CurrentUICulture.DateTimeFormat.ShortDatePattern, CultureInfo.CurrentUICulture);
            }
            catch (Exception e)
            {
                Logger.WriteLineError("Date Convert error:{0}", e.Message);
            }

            // Reached only after a formatting exception; the original value is returned
            // unconverted.
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null)
            {
                DateTime dateTime = new DateTime();
                try
                {
                    // The TryParse result is not checked. On unparsable text the out value is
                    // DateTime.MinValue, and that is returned as the date.
                    DateTime.TryParse(value.ToString(), CultureInfo.CurrentUICulture, DateTimeStyles.None, out dateTime);

                    return dateTime;
                }
                catch (Exception e)
                {
                    Logger.WriteLineError("Date ConvertBack error:{0}", e.Message);
                }
            }

            return value;
        }
        #endregion
    }
}
