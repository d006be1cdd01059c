/*
 * Turns an ApplicationInfo into display text for XAML bindings. The text is the translated
 * application name, with the translated category name and a space in front of it when the product
 * setting ApplicableSceneMode equals 1. Anything that is not an ApplicationInfo, including null,
 * becomes an empty string, and ConvertBack always throws. When used as a markup extension it
 * returns a cached converter instead of itself.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Models.Base.ProbeAndApplications;

namespace Alsaren.Presentation.Shell.ProbApplicationModule
{
    [MarkupExtensionReturnType(typeof(IValueConverter))]
    public class ApplicationInfoToDesciptionConverterExtension : MarkupExtension, IValueConverter
    {
        /// <summary>
        /// ThreadStatic gives each thread its own cached instance, created lazily on that thread's
        /// first ProvideValue call.
        /// </summary>
        [ThreadStatic]
        private static ApplicationInfoToDesciptionConverterExtension _converter;

        public ApplicationInfoToDesciptionConverterExtension()
        {
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is ApplicationInfo application)
            {
                if (ResourceManager.GetValue<int>("Product-GeneralSpecification", "ApplicableSceneMode") == 1)
                {
                    return $"{TranslateHelper.Translate(application.CategoryName, true, false)} {TranslateHelper.Translate(application.Name, true, false)}";
                }
                else
                {
                    return TranslateHelper.Translate(application.Name, true, false);
                }
            }
            return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _converter ?? (_converter = new ApplicationInfoToDesciptionConverterExtension());
        }
    }
}
