/*
 * A multi-value converter, supplied through a markup extension, that returns a name either as it
 * is or translated. The first bound value is the name and the second is a bool flag. A true flag
 * keeps the name as it is, and a false flag passes it through TranslateHelper.Translate. One
 * converter instance is created on the first use and reused.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;
using Alsaren.Infrastructure.Utilities;

namespace vCloud.Windows.Extensions
{
    /// <summary>
    /// Extensions: 命名翻译显示
    /// </summary>
    [MarkupExtensionReturnType(typeof(IMultiValueConverter))]
    public class ReportNameTranslateExtensions : MarkupExtension
    {
        /// <summary>
        /// Created on the first ProvideValue call and reused by every binding.
        /// </summary>
        private static ReportNameTranslateConverter _converter;
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _converter ?? (_converter = new ReportNameTranslateConverter());
        }

        private class ReportNameTranslateConverter : IMultiValueConverter
        {
            public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
            {
                // The binding must supply at least one value, or indexing throws. A second value
                // is read only when the name is a non-empty string. A null, empty or non-string
                // name gives an empty string.
                if (values[0] is string strName && !string.IsNullOrEmpty(strName))
                {
                    // If the second value is missing a bool, for example null, the name is
                    // returned untranslated.
                    if (values[1] is bool isImagingDoctor)
                    {
                        return isImagingDoctor ? strName : TranslateHelper.Translate(strName, true, false);
                    }

                    return strName;
                }

                return string.Empty;
            }

            public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
            {
                throw new NotImplementedException();
            }
        }
    }
}
