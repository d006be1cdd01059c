/*
 * A XAML markup extension that hands out one shared converter whose result ignores the bound value
 * and depends only on the "ApplicableSceneMode" setting in "Product-GeneralSpecification". A mode
 * of 1 collapses the target, and every other mode leaves it visible.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using Alsaren.Infrastructure;

namespace Alsaren.Presentation.Shell.ArchiveModule.Patient
{
    [MarkupExtensionReturnType(typeof(IValueConverter))]
    public class BSAToVisibilityConverterExtension : MarkupExtension, IValueConverter
    {
        /// <summary>
        /// Created on the first ProvideValue call and reused by every later XAML reference.
        /// </summary>
        private static BSAToVisibilityConverterExtension _converter;

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return  _converter ?? (_converter = new BSAToVisibilityConverterExtension());
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var mode = ResourceManager.GetValue("Product-GeneralSpecification", "ApplicableSceneMode", 0);
            return mode == 1 ? Visibility.Collapsed : Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
