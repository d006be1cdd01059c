/*
 * Supplies one static converter that maps a report font name to a WPF FontFamily. The name is
 * resolved through ReportFontHelper.GetFont, and a fixed fallback family is used when no usable
 * name results.
 */
using System;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;
using vCloud.Windows.Helpers;

namespace vCloud.Windows.Extensions
{
    [MarkupExtensionReturnType(typeof(IValueConverter))]
    public class FontFamilyConverterExtension : MarkupExtension
    {
        private static FontFamilyConverter _converter;
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _converter ?? (_converter = new FontFamilyConverter());
        }

        private class FontFamilyConverter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {

                FontFamily font;
                var fontname = value as string;
                // Values that are not strings, null or empty skip the lookup and go straight to
                // the fallback family.
                if (fontname != null&& !string.IsNullOrEmpty(fontname))
                {
                    fontname = ReportFontHelper.GetFont(fontname);
                    // If the helper returns null or empty, the fallback below is used rather than
                    // an empty family name.
                    if (!string.IsNullOrEmpty(fontname))
                    {
                         return font = new FontFamily(fontname);
                    }
                }
                return font = new FontFamily("Microsoft YaHei"); //最后的保底方案

            }

            public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                throw new NotImplementedException();
            }
        }
    }
}
