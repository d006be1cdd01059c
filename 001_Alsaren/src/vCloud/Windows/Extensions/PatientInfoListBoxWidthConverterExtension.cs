/*
 * Converter that returns a width 70 smaller than its input, so 300 becomes 230; the extension
 * caches the converter it creates on its own instance.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

namespace vCloud.Windows.Extensions
{
    [MarkupExtensionReturnType(typeof(IValueConverter))]
    public class PatientInfoListBoxWidthConverterExtension : MarkupExtension, IValueConverter
    {
        public PatientInfoListBoxWidthConverterExtension Converter { get; private set; }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return Converter ?? (Converter = new PatientInfoListBoxWidthConverterExtension());
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is double v))
            {
                // Any non-double input, null included, yields the boxed int 0; a double below 70
                // gives a negative result.
                return 0;
            }

            return v - 70;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
