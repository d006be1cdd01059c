/*
 * Provides a converter that turns a report RTColor or a WPF Color into either a Color or a
 * SolidColorBrush, depending on the requested target type. It also turns a Color back into an
 * RTColor. One converter is stored in a static field and shared by every use of the extension.
 */
using System;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;

namespace vCloud.Windows.Extensions
{
    [MarkupExtensionReturnType(typeof(IValueConverter))]
    public class ColorConverterExtension : MarkupExtension
    {
        private static ColorConverter _converter;

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _converter ?? (_converter = new ColorConverter());
        }

        private class ColorConverter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                // Anything that is neither colour type, including null, converts to transparent.
                var color = Colors.Transparent;
                if (value is Alsaren.vCloud.Report.Interfaces.RTColor)
                {
                    var rtcolor = (Alsaren.vCloud.Report.Interfaces.RTColor)value;
                    // FromRgb builds a fully opaque colour from the three channels.
                    color = System.Windows.Media.Color.FromRgb(rtcolor.R, rtcolor.G, rtcolor.B);
                }

                if (value is System.Windows.Media.Color)
                {
                    var wpfColor = (System.Windows.Media.Color)value;
                    color = wpfColor;
                }
                // A target typed exactly as Color gets the struct; every other target type, such
                // as Brush, gets a new brush.
                if (targetType == typeof(Color))
                {
                    return color;
                }
                return new SolidColorBrush(color);
            }

            public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                if (value is Color)
                {
                    var color = (Color)value;
                    return new Alsaren.vCloud.Report.Interfaces.RTColor(color.A, color.R, color.G, color.B);
                }

                // Input that is not a Color converts back to black.
                return Alsaren.vCloud.Report.Interfaces.RTColor.Black;
            }
        }
    }
}
