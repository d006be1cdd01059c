/*
 * Supplies one static multi-value converter that measures one character in a given font to get a
 * minimum width or height, with width chosen by the converter parameter "Width". It takes the same
 * inputs as LineLengthToWidthConverterExtenstion but measures text in both modes.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;

namespace vCloud.Windows.Extensions
{
    [MarkupExtensionReturnType(typeof(IMultiValueConverter))]
    public class MinWidthConverterExtenstion : MarkupExtension
    {
        private static MinWidthConverter _converter;

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _converter ?? (_converter = new MinWidthConverter());
        }

        private class MinWidthConverter : IMultiValueConverter
        {
            public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                string type = parameter == null ? string.Empty : parameter.ToString();
                object level = values[0];
                // Needs values[0] to be an int, values[1] a FontFamily, values[2] a FontStyle,
                // values[3] a FontWeight and values[4] a double size in points.
                if (level is int)
                {
                    var font = values[1] as FontFamily;
                    //通过level和font找到minWidth对应的值

                    if (font != null)
                    {
                        var boldValue = values[2];
                        var italicValue = values[3];
                        var fontname = values[4];
                        if (boldValue is FontStyle && italicValue is FontWeight && fontname is double)
                        {
                            FontStyle fontStyle = (FontStyle)boldValue;
                            FontWeight fontWeight = (FontWeight)italicValue;
                            var sizePt = (double)fontname;
                            FormattedText formattedText = new FormattedText("\0", System.Globalization.CultureInfo.InvariantCulture, FlowDirection.LeftToRight, new Typeface(font, fontStyle, fontWeight, FontStretches.Normal), sizePt * 4 / 3, Brushes.Black);
                            // The size is converted from points to pixels by 4/3. Width mode
                            // returns nine times the measured character width, and any other
                            // parameter returns the line height.
                            return type == "Width" ? formattedText.Width * 9 : formattedText.Height;
                        }
                    }
                }
                // When the inputs do not match, the defaults are 126 for width and 25 otherwise.
                return type == "Width" ? 126 : 25;
            }

            public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
            {
                throw new NotImplementedException();
            }
        }
    }
}
