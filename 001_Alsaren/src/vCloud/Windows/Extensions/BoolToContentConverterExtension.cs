/*
 * Shows a bool as localized Yes or No text through a single shared converter instance.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;
using Alsaren.IUS.Common.Utilities;

namespace vCloud.Windows.Extensions
{
    [MarkupExtensionReturnType(typeof(IValueConverter))]
    public class BoolToContentConverterExtension : MarkupExtension, IValueConverter
    {
        public static BoolToContentConverterExtension Converter { get; private set; }

        static BoolToContentConverterExtension()
        {
            Converter = new BoolToContentConverterExtension();
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null passes through as null, so the target shows nothing.
            if (value == null)
                return null;
            // Parsing the ToString text lets both a bool and a "True"/"False" string work; any
            // other text throws FormatException.
            return bool.Parse(value.ToString()) ? TranslateHelper.Translate("Yes") : TranslateHelper.Translate("No");
        }

        /// <summary>
        /// Returns the translated text as is, not a bool.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return Converter ?? (Converter = new BoolToContentConverterExtension());
        }
    }
}
