/*
 * Resolves an icon to vector path data from IconRepository for WPF bindings. The icon can be given
 * as an IconEnum value, as its name or as an IIconHost. The static Converter property gives code
 * the same per-thread instance that ProvideValue hands to XAML.
 */
namespace Alsaren.Controls.Extensions
{
    using System;
    using System.Globalization;
    using System.Windows.Data;
    using System.Windows.Markup;
    using Alsaren.Infrastructure;
    using Alsaren.Infrastructure.Enums;
    using Alsaren.Infrastructure.Utilities;
    using Alsaren.Infrastructure.ViewModels;

    /// <summary>
    /// 图标枚举到路径的资源转化器
    /// </summary>
    public class ToIconGeometryConverterExtension : MarkupExtension, IValueConverter
    {
        [ThreadStatic]
        private static ToIconGeometryConverterExtension _converter;

        /// <summary>
        /// Creates the converter lazily, one per thread; [ThreadStatic] keeps instances on
        /// different threads apart.
        /// </summary>
        public static ToIconGeometryConverterExtension Converter
        {
            get { return _converter ?? (_converter = new ToIconGeometryConverterExtension()); }
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return Converter;
        }

        /// <summary>
        /// 将绑定目标的值中转化为绑定源的值
        /// </summary>
        /// <returns>转化好的值</returns>
        /// <param name="value">从绑定目标传过来的值</param>
        /// <param name="targetType">绑定目标属性的类型</param>
        /// <param name="parameter">使用的转化器参数</param>
        /// <param name="culture">要使用在转化器中的区域信息</param>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var icon = IconEnum.None;
            if (value is IconEnum)
            {
                icon = (IconEnum)value;
            }
            else if (value is string)
            {
                var iconValue = (string)value;
                // Parsing here is case-sensitive and ignores the converter parameter, unlike the
                // image converters.
                Enum.TryParse(iconValue, out icon);
            }
            else if (value is IIconHost)
            {
                icon = ((IIconHost)value).Icon;
            }

            // When the icon is None, for example for null or an unsupported type,
            // Binding.DoNothing leaves the target's current value in place instead of resetting
            // it.
            if (icon != IconEnum.None)
            {
                return IconRepository.GetIconPath(icon);
            }

            return Binding.DoNothing;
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
    }
}
