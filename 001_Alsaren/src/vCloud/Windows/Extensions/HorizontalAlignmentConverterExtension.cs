/*
 * Supplies one static converter that maps a report HorizontalLayout to a WPF HorizontalAlignment
 * for XAML bindings. Center, Left and Right map to the same-named alignments, and converting back
 * is not supported.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using Alsaren.vCloud.Report.Interfaces;

namespace vCloud.Windows.Extensions
{
    [MarkupExtensionReturnType(typeof(IValueConverter))]
    public class HorizontalAlignmentConverterExtension : MarkupExtension
    {
        /// <summary>
        /// Because this field is static, every extension instance returns the same converter.
        /// </summary>
        private static HorizontalAlignmentConverter _converter;

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _converter ?? (_converter = new HorizontalAlignmentConverter());
        }

        private class HorizontalAlignmentConverter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                // The type test also screens out null before the unboxing cast in the switch.
                if (value is HorizontalLayout)
                {
                    switch ((HorizontalLayout)value)
                    {
                        case HorizontalLayout.Center:
                            return HorizontalAlignment.Center;
                        case HorizontalLayout.Left:
                            return HorizontalAlignment.Left;
                        case HorizontalLayout.Right:
                            return HorizontalAlignment.Right;
                    }
                }

                // Any other HorizontalLayout value, null, or a value of another type gives
                // Stretch.
                return HorizontalAlignment.Stretch;
            }


            public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                throw new NotImplementedException();
            }
        }
    }
}
