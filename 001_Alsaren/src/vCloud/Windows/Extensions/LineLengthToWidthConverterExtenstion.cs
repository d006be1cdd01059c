/*
 * Supplies one static multi-value converter that computes a size from font settings, with the mode
 * chosen by the converter parameter. With parameter "Width" it converts a font size from points to
 * device-independent pixels. Otherwise it measures the height of one character with FormattedText.
 * Fixed defaults are returned whenever the inputs are not of the expected types.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;

namespace vCloud.Windows.Extensions
{
    [MarkupExtensionReturnType(typeof(IMultiValueConverter))]
    public class LineLengthToWidthConverterExtenstion: MarkupExtension
    {
        private static LineLengthToWidthConverter _converter;

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _converter ?? (_converter = new LineLengthToWidthConverter());
        }

        private class LineLengthToWidthConverter : IMultiValueConverter
        {
            public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                string type = parameter == null ? string.Empty : parameter.ToString();
                object level = values[0];
                object boldValue, italicValue, fontname, fontLevel;
                double sizePt;
                // Width mode reads only values[5]. A positive double in points is multiplied by
                // 4/3, so 12 pt becomes 16, and anything else gives 136.
                if (type == "Width")
                {
                    fontLevel = values[5];
                    if (fontLevel is double)
                    {
                        sizePt = (double)fontLevel;
                        if (sizePt > 0)
                        {
                            double sizeInPt = sizePt * 4d / 3d;
                            return type == "Width" ? sizeInPt : 25;
                        }
                    }
                    return 136;
                }
                // Height mode needs values[0] to be an int, values[1] a FontFamily, values[2] a
                // FontStyle, values[3] a FontWeight and values[4] a double size in points.
                if (level is int)
                {
                    var font = values[1] as FontFamily;
                    if (font != null)
                    {
                        boldValue = values[2];
                        italicValue = values[3];
                        fontname = values[4]; 
                        if (boldValue is FontStyle && italicValue is FontWeight && fontname is double)
                        {
                            double fontLevel1 = (double)fontname;
                            FontStyle fontStyle = (FontStyle)boldValue;
                            FontWeight fontWeight = (FontWeight)italicValue;
                            // Lays out a single NUL character in the typeface at the size in
                            // pixels, so Height is the font's line height. At 9 pt the size passed
                            // is 12.
                            FormattedText formattedText = new FormattedText("\0", System.Globalization.CultureInfo.InvariantCulture, FlowDirection.LeftToRight, new Typeface(font, fontStyle, fontWeight, FontStretches.Normal), fontLevel1 * 4 / 3, Brushes.Black);
                            return formattedText.Height;
                        }
                    }

                }
                // Any type mismatch in height mode gives 25.
                return 25;
            }

            public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
            {
                throw new NotImplementedException();
            }
        }
    }
}
