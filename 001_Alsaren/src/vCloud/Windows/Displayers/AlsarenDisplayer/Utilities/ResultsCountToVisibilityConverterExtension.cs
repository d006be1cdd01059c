/*
 * Turns a result count into Visibility for XAML bindings; as a markup extension, it gives every
 * usage the one static converter.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;


namespace vCloud.Windows.Displayers.AlsarenDisplayer.Utilities
{
    /// <summary>
    /// 报告预览界面-报告检索页面的数据检索结果记录数与Visible的ConverterExtensiont
    /// </summary>
    [MarkupExtensionReturnType(typeof(IValueConverter))]
    public class ResultsCountToVisibilityConverterExtension : MarkupExtension, IValueConverter
    {
        public static ResultsCountToVisibilityConverterExtension Converter { get; private set; }

        static ResultsCountToVisibilityConverterExtension()
        {
            Converter = new ResultsCountToVisibilityConverterExtension();
        }

        public ResultsCountToVisibilityConverterExtension()
        { }
        
        
        /// <summary>
        /// Returns the instance made by the static constructor, so all XAML uses share one
        /// stateless converter.
        /// </summary>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return Converter ?? (Converter = new ResultsCountToVisibilityConverterExtension());
        }

        /// <summary>
        /// 报告预览界面-报告检索页面的数据检索结果记录数与Visible的ConvertExtensiont
        /// 数据为正整数时Visible显示
        /// 其他情况时Collapsed隐藏
        /// </summary>
        /// <param name="value">原始数据源</param>
        /// <param name="targetType">转换源的最终类型</param>
        /// <param name="parameter">参数</param>
        /// <param name="culture">区域属性</param>
        /// <returns>转换得到的数据</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value is parsed from its ToString text, and a failed parse leaves count at 0.
            // Null, 0, -2, "3.5" or "abc" give Collapsed, while 3 or "3" give Visible.
            int count = 0;

            if (value != null)
                int.TryParse(value.ToString(), out count);

            return (count > 0) ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Unboxes value as Visibility, so a value of another type throws InvalidCastException;
            // returns true only for Visible.
            return (Visibility)value == Visibility.Visible;
        }
    }
}
