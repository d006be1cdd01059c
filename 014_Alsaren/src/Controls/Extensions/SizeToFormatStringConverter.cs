/*
 * Turns a byte count into a short size string for WPF bindings. Convert walks the Units table from
 * the largest threshold down and takes the first unit the size reaches. It divides the size by
 * that unit and appends the unit's suffix. Conversion back is not supported.
 */
namespace Alsaren.Controls.Extensions
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Windows.Data;

    /// <summary>
    /// 存储大小到格式化字符串的转化器
    /// </summary>
    public class SizeToFormatStringConverter : IValueConverter
    {
        /// <summary>
        /// Binary multiples: 1 KB = 1024 B, 1 MB = 1024 KB and 1 GB = 1024 MB.
        /// </summary>
        private const long Gigabyte = 1024L * Megabyte;

        private const long Megabyte = 1024L * Kilobyte;

        private const long Kilobyte = 1024L;

        /// <summary>
        /// Order matters: the entries run from largest to smallest threshold, so FirstOrDefault
        /// picks the biggest unit that fits. The last entry, with threshold -1, takes 0 and -1 and
        /// adds no suffix.
        /// </summary>
        private static readonly IEnumerable<UnitFormat> Units = new[]
                              {
                                  new UnitFormat(Gigabyte, "GB", "f2"),
                                  new UnitFormat(Megabyte, "MB", "f2"),
                                  new UnitFormat(Kilobyte, "KB", "f2"),
                                  new UnitFormat(1, "B", "f0"),
                                  new UnitFormat(-1, string.Empty, "f0")
                              };

        /// <summary>
        /// 将绑定目标的值中转化为绑定源的值
        /// </summary>
        /// <returns>转化好的值</returns>
        /// <param name="value">从绑定目标传过来的值</param>
        /// <param name="targetType">绑定目标属性的类型. </param>
        /// <param name="parameter">使用的转化器参数</param>
        /// <param name="culture">要使用在转化器中的区域信息</param>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value must be a boxed long; any other boxed type makes this unboxing cast throw.
            var size = (long)value;
            var unit = Units.FirstOrDefault(x => size >= x.Value);
            if (unit != null)
            {
                // Example: 1536 matches the KB entry, and 1536 / 1024 = 1.5, which the f2 format
                // turns into 1.50KB. The decimal separator follows CurrentCulture.
                var result = string.Format(CultureInfo.CurrentCulture, "{0}{1}", ((double)size / unit.Value).ToString(unit.Format, CultureInfo.CurrentCulture), unit.Unit);
                return result;
            }

            // Reached only for sizes below -1, which match no entry.
            return string.Empty;
        }

        /// <summary>
        /// 将绑定源的值中转化为绑定目标的值
        /// </summary>
        /// <param name="value">从绑定源传过来的值</param>
        /// <param name="targetType">绑定目标属性的类型.</param>
        /// <param name="parameter">使用的转化器参数</param>
        /// <param name="culture">要使用在转化器中的区域信息</param>
        /// <exception cref="NotImplementedException">总是抛出</exception>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Holds one unit's threshold in bytes, its display suffix and its numeric format string.
        /// </summary>
        private class UnitFormat
        {
            public long Value { get; private set; }

            public string Unit { get; private set; }

            public string Format { get; private set; }

            public UnitFormat(long value, string unit, string format)
            {
                Value = value;
                Unit = unit;
                Format = format;
            }
        }
    }
}
