/*
 * Converts a bool binding value into the colour name "Silver" when true and null otherwise,
 * through a single shared instance.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

namespace vCloud.Windows.Extensions
{
    [MarkupExtensionReturnType(typeof(IValueConverter))]
    public class BoolToBackgroundConverterExtension : MarkupExtension, IValueConverter
    {
        public static BoolToBackgroundConverterExtension Converter { get; private set; }

        static BoolToBackgroundConverterExtension()
        {
            Converter = new BoolToBackgroundConverterExtension();
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
                return null;
            // bool.Parse accepts only "True" or "False" text, ignoring case and surrounding
            // spaces; any other text throws FormatException.
            return bool.Parse(value.ToString()) ? @"Silver" : null;
        }

        /// <summary>
        /// Hands the value back unchanged rather than turning "Silver" into a bool.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return Converter ?? (Converter = new BoolToBackgroundConverterExtension());
        }
    }
}
