/*
 * Formats bound DateTime values as text in the local time zone and parses edited text back to UTC.
 * The markup extension hands XAML a cached converter. Convert picks a date pattern from the
 * converter parameter and passes it to ConvertDatetime, which shifts the value to local time and
 * formats it with CurrentUICulture. ConvertBack parses text as local time and returns it in UTC.
 */
namespace Alsaren.Controls.Extensions
{
    using System;
    using System.Globalization;
    using System.Windows.Data;
    using System.Windows.Markup;
    using Alsaren.Infrastructure;

    /// <summary>
    /// UTC时间和用户设置的本地时间之间格式转换
    /// </summary>
    public class LocalAndUtcTimeConverterExtension : MarkupExtension, IValueConverter
    {
        /// <summary>
        /// Each thread gets its own instance, and every XAML use on that thread shares it.
        /// </summary>
        [ThreadStatic]
        private static LocalAndUtcTimeConverterExtension _converter;

        /// <summary>
        /// XAML needs this public parameterless constructor to create the extension before it calls
        /// ProvideValue.
        /// </summary>
        public LocalAndUtcTimeConverterExtension()
        {
        }

        /// <summary>
        /// Returns the cached per-thread converter, not this instance, so the instance XAML built
        /// is used only to reach this call.
        /// </summary>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _converter ?? (_converter = new LocalAndUtcTimeConverterExtension());
        }

        /// <summary>
        /// 转换UTC时间
        /// </summary>
        /// <param name="value">需要转化的时间值</param>
        /// <param name="targetType">目标类型</param>
        /// <param name="parameter">转化器参数</param>
        /// <param name="culture">区域性信息</param>
        /// <returns>时间字符串</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null)
            {
                try
                {
                    // Only a string parameter equal to fullDateTime, ignoring case, selects the
                    // full date-and-time pattern. Any other parameter, including null, gets the UI
                    // culture's short date pattern.
                    if (parameter is string &&
                        string.Compare((string)parameter, "fullDateTime", StringComparison.CurrentCultureIgnoreCase) == 0)
                    {
                        return ConvertDatetime(value, "yyyy-MM-dd HH:mm:ss");
                    }

                    return ConvertDatetime(value,
                        CultureInfo.CurrentUICulture.DateTimeFormat.ShortDatePattern);
                }
                catch (Exception ex)
                {
                    // A formatting failure is logged, and the raw value is returned below so the
                    // binding still shows something.
                    Logger.WriteLineError("Date convert error:{0}", ex.Message);
                }
            }

            return value;
        }

        private static object ConvertDatetime(object value, string dateTimeFormatInfo)
        {
            var datetime = value as DateTime?;
            if (datetime.HasValue)
            {
                // ToLocalTime leaves Local values as they are and treats Unspecified values as
                // UTC.
                return datetime.Value.ToLocalTime().ToString(dateTimeFormatInfo, CultureInfo.CurrentUICulture);
            }
            else
            {
                return datetime.Value.ToLocalTime().ToString(dateTimeFormatInfo, CultureInfo.CurrentUICulture);
            }
        }

        /// <summary>
        /// UTC时间反转换
        /// </summary>
        /// <param name="value">显示的时间</param>
        /// <param name="targetType">目标类型</param>
        /// <param name="parameter">转化器参数</param>
        /// <param name="culture">区域性信息</param>
        /// <returns>UTC时间</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null)
            {
                DateTime dt;
                // Parses with CurrentUICulture to match Convert, not with the culture argument.
                // AssumeLocal marks the result as local, so ToUniversalTime shifts it by the local
                // offset.
                bool ok = DateTime.TryParse(value.ToString(), CultureInfo.CurrentUICulture, DateTimeStyles.AssumeLocal, out dt);
                if (ok)
                {
                    return dt.ToUniversalTime();
                }
            }

            // Null or unparseable input is returned unchanged.
            return value;
        }
    }
}
