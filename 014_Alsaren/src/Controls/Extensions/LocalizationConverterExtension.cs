/*
 * Translates a bound value's text through TranslateHelper for XAML bindings, one way only. Every
 * markup use gets the same static instance, which keeps no state between calls.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;
using Alsaren.Infrastructure.Utilities;

namespace Alsaren.Controls.Extensions
{
    /// <summary>
    /// 多语言翻译转换: the bound key in the current language; with the parameter Bilingual
    /// followed by "True", the text in the second (bilingual) language.
    /// </summary>
    [MarkupExtensionReturnType(typeof(IValueConverter))]
    public class LocalizationConverterExtension : MarkupExtension, IValueConverter
    {
        public const string Bilingual = "Bilingual";

        public static LocalizationConverterExtension Converter { get; private set; }

        static LocalizationConverterExtension()
        {
            Converter = new LocalizationConverterExtension();
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return Converter;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var text = parameter as string;
            bool bilingual;
            // The parameter must start with Bilingual and the rest must parse as a bool, so
            // "BilingualTrue" turns bilingual on. "Bilingual", "BilingualFalse" or a parameter
            // that is not a string leave it off. The out variable is reused, and the && chain
            // yields false at whichever test fails first.
            bilingual = text != null && text.StartsWith(Bilingual) && bool.TryParse(text.Substring(Bilingual.Length), out bilingual) && bilingual;
            // Null yields an empty string instead of a translation lookup.
            return value == null ? string.Empty : TranslateHelper.Translate(value.ToString(), true, bilingual);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
