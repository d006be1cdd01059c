/*
 * Divides a bound number by an integer ConverterParameter and returns the truncated int quotient.
 * ProvideValue caches one converter instance in a static property.
 */
using System;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;

namespace vCloud.Windows.Extensions
{
    [MarkupExtensionReturnType(typeof(DataTemplateSelector))]
    public class DivideConverterExtension : MarkupExtension, IValueConverter
    {
        public static DivideConverterExtension Converter { get; private set; }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return Converter ?? (Converter = new DivideConverterExtension());
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Both the value and the parameter must parse and be positive, otherwise the result is
            // 0. Example: value 250 with parameter 4 gives 62.5, which the cast cuts to 62. Value
            // 0, parameter 0 or a non-numeric parameter all give 0.
            if (float.TryParse(value?.ToString(), out float val) && int.TryParse(parameter?.ToString(), out int param) && val > 0 && param > 0)
            {
                return (int)(val / param);
            }
            return 0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
