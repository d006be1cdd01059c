/*
 * Picks an ink Color from a bound bool: true gives sky blue, false gives orange, and null or a
 * non-bool gives black.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;

namespace vCloud.Windows.Extensions
{
    [MarkupExtensionReturnType(typeof(IValueConverter))]
    public class RemoteDiagnosisInkColorConverterExtension: MarkupExtension
    {
        /// <summary>
        /// One converter is created on first use and shared by every use of the extension.
        /// </summary>
        private static RemoteDiagnosisInkColorConverter _converter;
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
           return _converter ?? (_converter = new RemoteDiagnosisInkColorConverter());
        }

        private class RemoteDiagnosisInkColorConverter: IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                if(value!=null&& value is bool)
                {
                    var isHost = (bool)value;
                    if(isHost)
                    {
                        // Returns Color values, not brushes, so the target property must accept a
                        // Color.
                        return Colors.SkyBlue;
                    }
                    return Colors.Orange;
                   
                }
                return Colors.Black;
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                // Conversion works one way only; binding back throws.
                throw new NotSupportedException();
            }
        }
    }
}
