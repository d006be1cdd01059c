/*
 * Resolves a resource key at binding time rather than at XAML load. The bound value is the element
 * to start from and the converter parameter is the key. The lookup climbs the logical tree and
 * then falls back to application resources. ProvideValue hands out one cached instance per thread,
 * so every use in markup on that thread shares it.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace Alsaren.Controls.Extensions
{
    /// <summary>
    /// The value converter that looks up a StaticResource by key within the element tree to which the DependencyObject parameter is bound to.
    /// </summary>

    public class AncestorStaticResourceConverterExtension : MarkupExtension, IValueConverter
    {
        [System.ThreadStatic]
        private static AncestorStaticResourceConverterExtension _extension;

        #region MarkupExtension
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return AncestorStaticResourceConverterExtension._extension ?? (AncestorStaticResourceConverterExtension._extension = new AncestorStaticResourceConverterExtension());
        }
        #endregion

        #region IValueConverter
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A value that is not a FrameworkElement, or a null key, skips the search and yields
            // UnsetValue.
            FrameworkElement element = value as FrameworkElement;
            if (element != null && parameter != null)
            {
                do
                {
                    if (element.Resources.Contains(parameter))
                    {
                        return element.Resources[parameter];
                    }
                    // The nearest definition wins. The walk ends when the logical parent is null
                    // or is not a FrameworkElement, so a FrameworkContentElement ancestor cuts the
                    // search short.
                    element = LogicalTreeHelper.GetParent(element) as FrameworkElement;
                } while (element != null);

                if (Application.Current.Resources.Contains(parameter))
                {
                    return Application.Current.Resources[parameter];
                }
            }

            // UnsetValue tells the binding that no value was produced, so it falls back to its own
            // fallback handling.
            return DependencyProperty.UnsetValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
