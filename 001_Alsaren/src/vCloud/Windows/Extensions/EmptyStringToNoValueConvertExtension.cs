/*
 * Replaces missing text with the translated "NoValue" string and passes real text through.
 * ProvideValue serves one static instance.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;
using Alsaren.IUS.Common.Utilities;

namespace vCloud.Windows.Extensions
{
    [MarkupExtensionReturnType(typeof(IValueConverter))]
    public class EmptyStringToNoValueConvertExtension : MarkupExtension, IValueConverter
    {
        public static EmptyStringToNoValueConvertExtension Converter { get; private set; }
        static EmptyStringToNoValueConvertExtension () => Converter = new EmptyStringToNoValueConvertExtension();

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            var converter = Converter;
            if (converter == null)
            {
                converter = new EmptyStringToNoValueConvertExtension();
                Converter = converter;
            }

            return converter;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        { 
            

            // value as string is null for non-string values, so a bound number or object also
            // becomes the NoValue text, as do null, empty and whitespace-only strings.
            if (string.IsNullOrWhiteSpace(value as string))
            {
                return TranslateHelper.Translate("NoValue");
            }

            // Non-blank strings come back unchanged, including any surrounding whitespace.
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
