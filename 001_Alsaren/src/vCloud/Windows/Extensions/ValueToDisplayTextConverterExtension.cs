/*
 * Turns a numeric quality code into display text: 1 gives the translation of "Qualified", 2 gives
 * the translation of "UnQualified", and anything else gives an empty string. The value is read
 * through its text with int.TryParse. A static constructor creates the shared instance that
 * ProvideValue returns.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;
using Alsaren.IUS.Common.Utilities;

namespace vCloud.Windows.Extensions
{
    /// <summary>
    /// Extension: ValueToDisplayText
    /// Type: Int To String
    /// </summary>
    [MarkupExtensionReturnType(typeof(IValueConverter))]
    public class ValueToDisplayTextConverterExtension : MarkupExtension, IValueConverter
    {
        /// <summary>
        /// Shared instance, set by the static constructor.
        /// </summary>
        public static ValueToDisplayTextConverterExtension Converter { get; private set; }

        static ValueToDisplayTextConverterExtension()
        {
            Converter = new ValueToDisplayTextConverterExtension();
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            var tmpConverter = Converter;
            if (tmpConverter == null)
            {
                tmpConverter = new ValueToDisplayTextConverterExtension();
                Converter = tmpConverter;
            }

            return tmpConverter;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return string.Empty;
            }

            int number = 0;
            // If parsing fails, number stays 0, so text such as "1.0" or "abc" gives an empty
            // string.
            int.TryParse(value.ToString(), out number);

            switch (number)
            {
                // A code of 0 is treated the same as an unknown code.
                case 0: return string.Empty;
                case 1: return TranslateHelper.Translate("Qualified");
                case 2: return TranslateHelper.Translate("UnQualified");
                default: return string.Empty;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Throws, so only one-way bindings work.
            throw new NotImplementedException();
        }
    }
}
