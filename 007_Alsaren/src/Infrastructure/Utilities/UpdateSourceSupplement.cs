/*
 * Registers an attached string property named Property that any WPF element can carry, read and
 * written through the static GetProperty and SetProperty pair that XAML uses for attached
 * properties. The owner type only hosts the registration.
 */
using System.Windows;
using System.Windows.Controls;

namespace Alsaren.Infrastructure.Utilities
{
    public class UpdateSourceSupplement : DependencyObject
    {
        public static string GetProperty(DependencyObject obj)
        {
            return (string)obj.GetValue(PropertyProperty);
        }

        public static void SetProperty(DependencyObject obj, string value)
        {
            obj.SetValue(PropertyProperty, value);
        }

        /// <summary>
        /// No metadata is supplied, so an element that never set it reads null, the default for a
        /// string.
        /// </summary>
        public static readonly DependencyProperty PropertyProperty =
            DependencyProperty.RegisterAttached("Property", typeof(string), typeof(UpdateSourceSupplement));
    }

}
