/*
 * Converts a language value to the native name of its culture, through TranslateHelper. It is
 * exposed as a markup extension that returns one shared instance.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;
using Alsaren.Infrastructure.Utilities;
namespace Alsaren.Presentation.Shell.SystemSettingModule.Extensions {
    public class LanguageToCultureNativeNameConverterExtension :MarkupExtension,IValueConverter
    {
        private static LanguageToCultureNativeNameConverterExtension _converter;

        static LanguageToCultureNativeNameConverterExtension()
        {
            // The static constructor creates the shared instance eagerly, so the null-coalescing
            // fallback in ProvideValue never has to create another one.
            _converter = new LanguageToCultureNativeNameConverterExtension();
        }

        public LanguageToCultureNativeNameConverterExtension()
        {
            
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _converter ?? (_converter = new LanguageToCultureNativeNameConverterExtension());
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Formatting with "{0}" turns null into an empty string, so both null and empty input
            // reach Binding.DoNothing. That leaves the target value unchanged instead of clearing
            // it.
            string lanText = string.Format(culture, "{0}", value);
            if (!string.IsNullOrEmpty(lanText))
            {
                var ci = TranslateHelper.ConvertLanguageToCulture(lanText);
                return TranslateHelper.GetCultureNativeName(ci);
            }
            return Binding.DoNothing;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
