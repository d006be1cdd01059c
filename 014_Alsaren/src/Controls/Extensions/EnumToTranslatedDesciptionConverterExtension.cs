/*
 * Shows an enum value as its translated description, optionally wrapped by a translated prefix or
 * format string chosen by the converter parameter. The description comes from
 * EnumDescriptionHelper and passes through TranslateHelper. Anything that is not an enum becomes
 * an empty string. ProvideValue returns one cached instance per thread.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;
using Alsaren.Infrastructure.Utilities;

namespace Alsaren.Controls.Extensions
{
    [MarkupExtensionReturnType(typeof(IValueConverter))]
    public class EnumToTranslatedDesciptionConverterExtension : MarkupExtension, IValueConverter
    {
        private static readonly string Prefix = "prefix:";
        private static readonly string StringFormat = "StringFormat:";
        [System.ThreadStatic]
        private static EnumToTranslatedDesciptionConverterExtension _converter;

        public EnumToTranslatedDesciptionConverterExtension()
        {
        }

        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter,CultureInfo culture)
        {
            Enum enumeration = value as Enum;
            if (enumeration != null)
            {
                string text = TranslateHelper.Translate(String.Format(culture, "{0}", EnumDescriptionHelper.GetDescription(enumeration)));
                var p = parameter as string;
                // A "prefix:" parameter, matched without regard to case, wraps the text as
                // prefix(text). For example, "prefix:Mode" with text Auto gives the translated
                // Mode followed by (Auto).
                if (!string.IsNullOrEmpty(p) && p.StartsWith(Prefix, StringComparison.OrdinalIgnoreCase))
                {
                    string prefix = TranslateHelper.Translate(p.Remove(0, Prefix.Length));
                    // If the translation yields an empty string, the text is left unwrapped.
                    if (!string.IsNullOrEmpty(prefix))
                    {
                        text = string.Format("{0}({1})", prefix, text);
                    }
                }
                else if (!string.IsNullOrEmpty(p) && p.StartsWith(StringFormat, StringComparison.OrdinalIgnoreCase))
                {
                    // Reached only when the parameter is not in prefix form. The remaining text is
                    // translated and must hold valid placeholders such as {0}, or string.Format
                    // throws FormatException.
                    string format = TranslateHelper.Translate(p.Remove(0, StringFormat.Length));
                    if (!string.IsNullOrEmpty(format))
                    {
                        text = string.Format(format, text);
                    }
                }
                return text;
            }
            return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _converter ?? (_converter = new EnumToTranslatedDesciptionConverterExtension());
        }
    }
}
