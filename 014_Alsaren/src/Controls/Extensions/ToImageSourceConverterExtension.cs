/*
 * Resolves an icon to an image from IconRepository for WPF bindings. The icon can be given as an
 * IconEnum value, an IIconHost or a name, and a name can take a suffix from the converter
 * parameter. XAML and code share one cached converter per thread through the Converter property.
 */
namespace Alsaren.Controls.Extensions
{
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Markup;
    using Alsaren.Infrastructure;
    using Alsaren.Infrastructure.Enums;
    using Alsaren.Infrastructure.Utilities;
    using Alsaren.Infrastructure.ViewModels;

    /// <summary>
    /// 图标枚举到图片资源的转化器
    /// </summary>
    public class ToImageSourceConverterExtension : MarkupExtension, IValueConverter
    {
        [ThreadStatic]
        private static ToImageSourceConverterExtension _converter;

        /// <summary>
        /// Creates the per-thread instance lazily, and ProvideValue also returns it.
        /// </summary>
        public static ToImageSourceConverterExtension Converter
        {
            get { return _converter ?? (_converter = new ToImageSourceConverterExtension()); }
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
        /// <param name="targetType">绑定目标属性的类型.</param>
        /// <param name="parameter">使用的转化器参数</param>
        /// <param name="culture">要使用在转化器中的区域信息</param>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var icon = IconEnum.None;
            var host = value as IIconHost;
            if (value is IconEnum)
            {
                icon = (IconEnum)value;
            }
            else if (host != null)
            {
                icon = host.Icon;
            }
            else if (value is string)
            {
                var str = value + string.Empty;

                // A string parameter is appended as a suffix before parsing; for example, Open
                // with parameter Large becomes OpenLarge. Parsing ignores case.
                if (parameter is string)
                {
                    str = value + (string)parameter;
                }

                Enum.TryParse(str, true, out icon);
            }

            // Null, an unsupported type or None gives UnsetValue, so the binding uses its
            // FallbackValue or the property default. The geometry converter instead returns
            // DoNothing.
            if (icon != IconEnum.None)
            {
                return IconRepository.GetIconImage(icon);
            }

            return DependencyProperty.UnsetValue;
        }

        /// <summary>
        /// 将绑定源的值中转化为绑定目标的值
        /// </summary>
        /// <param name="value">从绑定源传过来的值</param>
        /// <param name="targetType">绑定目标属性的类型..</param>
        /// <param name="parameter">使用的转化器参数</param>
        /// <param name="culture">要使用在转化器中的区域信息</param>
        /// <exception cref="NotImplementedException">总是抛出</exception>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
