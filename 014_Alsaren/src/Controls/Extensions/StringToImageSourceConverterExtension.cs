/*
 * Maps an icon name string to an image from IconRepository for WPF bindings. A string converter
 * parameter can extend the name with a suffix before it is parsed into IconEnum. The markup
 * extension hands XAML one cached converter per thread.
 */
namespace Alsaren.Controls.Extensions
{
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Markup;
    using Alsaren.Infrastructure.Enums;
    using Alsaren.Infrastructure.Utilities;

    /// <summary>
    /// 图标名称字符串到图片资源的转化器
    /// </summary>
    public class StringToImageSourceConverterExtension : MarkupExtension, IValueConverter
    {
        /// <summary>
        /// Each thread gets its own instance, and every XAML use on that thread shares it.
        /// </summary>
        [ThreadStatic]
        private static StringToImageSourceConverterExtension _converter;

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // Returns the cached converter, not the instance XAML constructed.
            return _converter ?? (_converter = new StringToImageSourceConverterExtension());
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
            // Non-string input, including null, yields UnsetValue, so the binding falls back to
            // its FallbackValue or the property default.
            if (!(value is string))
            {
                return DependencyProperty.UnsetValue;
            }

            var str = value + string.Empty;

            // A string parameter is appended as a suffix; for example, value Save with parameter
            // Small is parsed as SaveSmall.
            if(parameter is string)
            {
                str = value + (string)parameter;
            }

            IconEnum icon;
            // Parsing ignores case. A name that matches no IconEnum member also ends in
            // UnsetValue.
            if (Enum.TryParse(str, true, out icon))
            {
                return IconRepository.GetIconImage(icon);
            }

            return DependencyProperty.UnsetValue;
        }

        /// <summary>
        /// 将绑定源的值中转化为绑定目标的值
        /// </summary>
        /// <param name="value">从绑定源传过来的值</param>
        /// <param name="targetType">绑定目标属性的类型</param>
        /// <param name="parameter">使用的转化器参数</param>
        /// <param name="culture">要使用在转化器中的区域信息</param>
        /// <exception cref="NotImplementedException">总是抛出</exception>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
