/*
 * Shows a column only when the report filter is AllReport, and collapses it for every other filter
 * and for any other value.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using Alsaren.vCloud.Protocol.Infrastructures;

namespace vCloud.Windows.Extensions
{
    [MarkupExtensionReturnType(typeof(IValueConverter))]
    public class ReportStateColumnVisibilityConvertExtension : MarkupExtension, IValueConverter
    {
        /// <summary>
        /// Created by the static constructor, so ProvideValue returns this shared object.
        /// </summary>
        public static ReportStateColumnVisibilityConvertExtension Converter { get; private set; }

        /// <summary>
        /// ctor
        /// </summary>
        static ReportStateColumnVisibilityConvertExtension()
        {
            Converter = new ReportStateColumnVisibilityConvertExtension();
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return Converter ?? (Converter = new ReportStateColumnVisibilityConvertExtension());
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only a boxed RecordFilterType matches. Unlike the other converters here, the value
            // is not parsed from text, so the string "AllReport" collapses the column.
            if (value is RecordFilterType)
            {
                var type = (RecordFilterType)value;
                return type == RecordFilterType.AllReport ? Visibility.Visible : Visibility.Collapsed;
            }
            return Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
