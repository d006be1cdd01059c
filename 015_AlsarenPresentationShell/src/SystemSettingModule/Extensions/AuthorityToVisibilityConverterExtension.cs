/*
 * Acts as both markup extension and converter. ProvideValue gives every XAML use one shared static
 * instance. Convert makes an element visible only when the bound value's text is "admin" and
 * collapses it otherwise. Conversion is one-way.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
namespace Alsaren.Presentation.Shell.SystemSettingModule.Extensions
{
    [MarkupExtensionReturnType(typeof(IValueConverter))]
    public class AuthorityToVisibilityConverterExtension : MarkupExtension, IValueConverter
    {
        private static AuthorityToVisibilityConverterExtension _converter;

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // this can be created directly in XAML because it has a default constructor too
            return _converter ?? (_converter = new AuthorityToVisibilityConverterExtension());
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The == comparison is ordinal and case-sensitive, so "Admin", "ADMIN" or a null value
            // all give Collapsed.
            return value != null && value.ToString() == "admin" ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
