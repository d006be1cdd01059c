/*
 * Supplies a value converter for XAML that turns an RTBorderStyle into a dash pattern for a
 * stroke. The markup extension creates the converter on first use and returns the same one
 * afterwards. Convert maps four styles and returns null for anything else, and converting back is
 * not supported.
 */
using System;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;
using Alsaren.vCloud.Report.Models;

namespace vCloud.Windows.Extensions
{
    [MarkupExtensionReturnType(typeof(IValueConverter))]
    public class BorderStyleConverterExtension : MarkupExtension
    {
        /// <summary>
        /// This is an instance field, so the cached converter is shared only by calls on the same
        /// extension object.
        /// </summary>
        private BorderStyleConverter _converter;

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _converter ?? (_converter = new BorderStyleConverter());
        }

        private class BorderStyleConverter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                if (value is RTBorderStyle)
                {
                    switch ((RTBorderStyle)value)
                    {
                        // Each pair is a dash length followed by a gap length, so 2,2 gives equal
                        // dashes and gaps. Any other style, and any input that is not an
                        // RTBorderStyle, falls through to null.
                        case RTBorderStyle.Dotted: return new DoubleCollection(new double[] { 2, 2 });
                        case RTBorderStyle.Dashed: return new DoubleCollection(new double[] { 0, 2 });
                        case RTBorderStyle.DashDot: return new DoubleCollection(new double[] { 2, 2, 0, 2 });
                        case RTBorderStyle.DashDotDot: return new DoubleCollection(new double[] { 2, 2, 0, 2, 0, 2 });
                    }
                }
                return null;
            }

            public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                throw new NotImplementedException();
            }
        }
    }
}
