/*
 * Computes a Thickness for an AI icon in one of two ways. An RTThickness value is scaled by 4/3 on
 * its left, right and bottom sides. A numeric value is multiplied by four comma-separated factors
 * in the converter parameter. In both cases the top side is always 0, and input that fits neither
 * case gives a zero thickness. A single converter instance is created on the first use and reused.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using Alsaren.vCloud.Report.Interfaces;

namespace vCloud.Windows.Extensions
{
    [MarkupExtensionReturnType(typeof(IValueConverter))]
    public class ThicknessAIIconConverterExtension : MarkupExtension
    {
        /// <summary>
        /// Created on the first ProvideValue call and reused.
        /// </summary>
        private static ThicknessAIIconConverter _converter;
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _converter ?? (_converter = new ThicknessAIIconConverter());
        }

        private class ThicknessAIIconConverter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                if (value is RTThickness)
                {
                    var margin = (RTThickness)value;
                    // For example, Left 30, Top 10, Right 30 and Bottom 15 give (40, 0, 40, 20);
                    // the top is multiplied by 0.
                    return new Thickness(margin.Left * 4 / 3, margin.Top * 0, margin.Right * 4 / 3,
                        margin.Bottom * 4 / 3);
                }

                // A null value does not parse and gives a zero thickness.
                if (double.TryParse(value?.ToString(), out double left))
                {
                    if (parameter is string strValue)
                    {
                        // The factors are split on commas, so no factor can use a comma as its
                        // decimal separator. double.TryParse reads each factor with the current
                        // culture.
                        var strArray = strValue.Split(',');
                        if (strArray != null && strArray.Length == 4 && double.TryParse(strArray[0], out double v1) && double.TryParse(strArray[1], out double v2)
                            && double.TryParse(strArray[2], out double v3) && double.TryParse(strArray[3], out double v4))
                        {
                            // The second factor is parsed but not used; for example, value "2"
                            // with parameter "1,5,3,4" gives (2, 0, 6, 8).
                            return new Thickness(left * v1, left * 0, left * v3, left * v4);
                        }
                    }
                }
                // Returned for a non-numeric value, a missing or non-string parameter, a factor
                // count other than four, or any factor that does not parse.
                return new Thickness(0);
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                throw new NotImplementedException();
            }
        }
    }
}
