/*
 * Converts a bool-like binding value to a bool and inverts the result when the converter
 * parameter's text is exactly "Revert". It doubles as a XAML markup extension, so XAML can use it
 * inline. A static constructor creates one shared instance, and ProvideValue hands that instance
 * to every XAML use. Convert and ConvertBack run identical logic, because inverting twice gives
 * back the original value.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

namespace vCloud.Windows.Extensions
{
    /// <summary>
    /// Extension: BoolToRevertConverterExtension
    /// Type: Bool (Revert) To Bool
    /// </summary>
    [MarkupExtensionReturnType(typeof(IValueConverter))]
    public class BoolToRevertConverterExtension : MarkupExtension, IValueConverter
    {
        /// <summary>
        /// Shared instance returned by ProvideValue; only this class can replace it.
        /// </summary>
        public static BoolToRevertConverterExtension Converter { get; private set; }

        static BoolToRevertConverterExtension()
        {
            Converter = new BoolToRevertConverterExtension();
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            var tmpConverter = Converter;
            // The static constructor has already set Converter, so this branch runs only if it is
            // null.
            if (tmpConverter == null)
            {
                tmpConverter = new BoolToRevertConverterExtension();
                Converter = tmpConverter;
            }

            return tmpConverter;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null value gives false whatever the parameter is.
            if (value == null)
            {
                return false;
            }

            // Only the exact text "Revert" inverts; a null parameter or any other text, such as
            // "revert", keeps the value as it is.
            var revertKey = parameter == null ? false : parameter.ToString() == "Revert";

            // The value is read through its text. For example, true with "Revert" gives false,
            // while unparsable text such as "abc" with "Revert" falls through and gives true.
            if (bool.TryParse(value.ToString(), out bool boolValue))
            {
                if (boolValue)
                {
                    return !revertKey;
                }
            }

            return revertKey;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return false;
            }

            // Same mapping as Convert, since inversion is its own inverse.
            var revertKey = parameter == null ? false : parameter.ToString() == "Revert";

            if (bool.TryParse(value.ToString(), out bool boolValue))
            {
                if (boolValue)
                {
                    return !revertKey;
                }
            }

            return revertKey;
        }
    }
}
