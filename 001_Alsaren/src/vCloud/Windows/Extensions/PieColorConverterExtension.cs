/*
 * Gives each pie segment's adornment a slightly darker brush of the colour that the series' colour
 * model assigns to that segment.
 */
using Syncfusion.UI.Xaml.Charts;
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;

namespace vCloud.Windows.Extensions
{
    [MarkupExtensionReturnType(typeof(IValueConverter))]
    public class PieColorConverterExtension : MarkupExtension, IValueConverter
    {
        public PieColorConverterExtension Converter
        {
            get;
            private set;
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return Converter ?? (Converter = new PieColorConverterExtension());
        }

        SolidColorBrush ApplyLight(Color color)
        {
            // Scales each RGB channel by 0.9 and truncates, keeping alpha: 200 becomes 180 and 255
            // becomes 229.
            return new SolidColorBrush(Color.FromArgb(color.A, (byte)(color.R * 0.90), (byte)(color.G * 0.90), (byte)(color.B * 0.90)));
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null)
            {
                ChartAdornment adornment = value as ChartAdornment;
                // The adornment's position in its series selects the matching brush; a non-null
                // value must be a ChartAdornment whose brush is a SolidColorBrush.
                int i = adornment.Series.Adornments.IndexOf(adornment);
                var color = adornment.Series.ColorModel.GetBrush(i) as SolidColorBrush;

                return ApplyLight(color.Color);
            }
            // Null passes through.
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}
