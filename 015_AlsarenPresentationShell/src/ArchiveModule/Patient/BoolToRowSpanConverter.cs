/*
 * A markup-extension converter that turns a bound boolean into a grid row span, where true gives 1
 * and false gives 2. The value is read through its text form. A BoolToRowSpanEnums parameter
 * carrying the Revert flag inverts it first, so "True" with Revert yields 2.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

namespace Alsaren.Presentation.Shell.ArchiveModule.Patient
{
    [MarkupExtensionReturnType(typeof(IValueConverter))]
    public class BoolToRowSpanConverter : MarkupExtension, IValueConverter
    {
        public static BoolToRowSpanConverter Converter { get; private set; }

        /// <summary>
        /// The static constructor creates the shared instance before any XAML use, so ProvideValue
        /// normally just returns it.
        /// </summary>
        static BoolToRowSpanConverter()
        {
            Converter = new BoolToRowSpanConverter();
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return Converter ?? (Converter = new BoolToRowSpanConverter());
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            bool isBoolValue = ToBool(value);

            bool isRevert;
            TryParseParameter(parameter, out isRevert);
            if (isRevert)
            {
                isBoolValue = !isBoolValue;
            }

            return isBoolValue ? 1 : 2;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Only text that bool.TryParse accepts, "True" or "False" in any case, is read as a
        /// boolean. Anything else, including null, counts as false.
        /// </summary>
        private bool ToBool(object value)
        {
            bool boolValue = false;

            if (value != null)
            {
                string valueStr = value.ToString();
                if (string.IsNullOrEmpty(valueStr) || !bool.TryParse(valueStr, out boolValue))
                {
                    boolValue = false;
                }
            }

            return boolValue;
        }

        /// <summary>
        /// Any parameter that is not a BoolToRowSpanEnums, such as a plain string from XAML, leaves
        /// isRevert false.
        /// </summary>
        private void TryParseParameter(object parameter, out bool isRevert)
        {
            isRevert = false;
            if (parameter is BoolToRowSpanEnums)
            {
                BoolToRowSpanEnums flag = (BoolToRowSpanEnums) parameter;
                // Tested as a bit flag, so a parameter that combines Revert with other flags still
                // inverts the value.
                if ((flag & BoolToRowSpanEnums.Revert) != 0)
                {
                    isRevert = true;
                }
            }
        }
    }
}
