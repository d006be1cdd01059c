/*
 * Binding converter that shows an installed font family's Chinese name when the current language
 * is Chinese and otherwise passes the value through; the extension returns one shared static
 * instance.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;
using Alsaren.IUS.Common.Utilities;

namespace vCloud.Windows.Extensions
{
    public class FontFamilyLocalizationExtension : MarkupExtension, IValueConverter
    {
        public static FontFamilyLocalizationExtension Converter { get; private set; }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            var converter = Converter;
            if (converter == null)
            {
                converter = new FontFamilyLocalizationExtension();
                Converter = converter;
            }

            return converter;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                // Returning UnsetValue makes the binding use its fallback or default value.
                return DependencyProperty.UnsetValue;
            }

            // Matches the family's Source against the value's text by exact, case-sensitive
            // comparison; a value that names no installed family also yields UnsetValue.
            var fontfamily = Fonts.SystemFontFamilies.FirstOrDefault(f => f.Source == value.ToString());
            if (fontfamily == null)
            {
                return DependencyProperty.UnsetValue;
            }

            if (TranslateHelper.CurrentLanguage == "Chinese" &&
                fontfamily.FamilyNames.TryGetValue(XmlLanguage.GetLanguage("zh-cn"), out var name))
            {
                return name;
            }

            // Returns the original object, not its string form.
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
