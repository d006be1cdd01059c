/*
 * Lets an element inside a control template move, reorder or tag the control that owns the
 * template. Each attached property has a change callback that finds the sender's TemplatedParent
 * and copies the new value onto it as Canvas.Top/Left, Panel.ZIndex or Tag. The properties must be
 * set on a FrameworkElement, because every callback casts the sender to one. When the element has
 * no templated parent, nothing happens.
 */
namespace Alsaren.Controls.Extensions
{
    using System.Windows;
    using System.Windows.Controls;
    using Alsaren.Infrastructure;

    /// <summary>
    /// 修改模板对应的控件的Attached Property
    /// </summary>
    public class TemplatedParentModifier : DependencyObject
    {
        /// <summary>
        /// The default Point is (0,0). The change callback maps X to Canvas.Left and Y to
        /// Canvas.Top of the templated parent.
        /// </summary>
        public static readonly DependencyProperty TopLeftProperty = DependencyProperty.RegisterAttached(
            "TopLeft", typeof(Point), typeof(TemplatedParentModifier), new PropertyMetadata(OnTopLeftPropertyChanged));

        public static readonly DependencyProperty ZIndexProperty = DependencyProperty.RegisterAttached(
            "ZIndex", typeof(int), typeof(TemplatedParentModifier), new PropertyMetadata(OnZIndexPropertyChanged));

        public static readonly DependencyProperty TagProperty = DependencyProperty.RegisterAttached(
            "Tag", typeof(object), typeof(TemplatedParentModifier), new PropertyMetadata(OnTagPropertyChanged));

        public static int GetZIndex(DependencyObject obj)
        {
            return (int)obj.GetValue(ZIndexProperty);
        }

        public static void SetZIndex(DependencyObject obj, int value)
        {
            obj.SetValue(ZIndexProperty, value);
        }

        public static object GetTag(DependencyObject obj)
        {
            return obj.GetValue(TagProperty);
        }

        public static void SetTag(DependencyObject obj, object value)
        {
            obj.SetValue(TagProperty, value);
        }

        /// <summary>
        /// Point is a struct, so replacing a NaN or infinite coordinate with 0 changes only the
        /// returned copy; the stored value stays as it was set.
        /// </summary>
        public static Point GetTopLeft(DependencyObject obj)
        {
            var point = (Point)obj.GetValue(TopLeftProperty);
            // For example, (NaN, 5) logs a warning and returns (0, 5).
            if (double.IsInfinity(point.X) || double.IsNaN(point.X))
            {
                Logger.WriteLineWarning("Point:{0} is invalid", point);
                point.X = 0;
            }

            if (double.IsInfinity(point.Y) || double.IsNaN(point.Y))
            {
                Logger.WriteLineWarning("Point:{0} is invalid", point);
                point.Y = 0;
            }

            return point;
        }

        public static void SetTopLeft(DependencyObject obj, Point value)
        {
            obj.SetValue(TopLeftProperty, value);
        }

        /// <summary>
        /// Reads through GetTopLeft rather than e.NewValue, so the parent is positioned with
        /// sanitized coordinates.
        /// </summary>
        private static void OnTopLeftPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var frameworkElement = (FrameworkElement)sender;
            var point = GetTopLeft(frameworkElement);
            // Canvas.Top and Canvas.Left take effect only if the templated parent sits directly in
            // a Canvas.
            var templateParentFrameworkElement = frameworkElement.TemplatedParent as UIElement;
            if (templateParentFrameworkElement != null)
            {
                Canvas.SetTop(templateParentFrameworkElement, point.Y);
                Canvas.SetLeft(templateParentFrameworkElement, point.X);
            }
        }

        private static void OnZIndexPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var frameworkElement = (FrameworkElement)sender;
            var templateParentFrameworkElement = frameworkElement.TemplatedParent as UIElement;
            if (templateParentFrameworkElement != null)
            {
                // Panel.ZIndex orders the templated parent among its siblings in the panel that
                // contains it.
                Panel.SetZIndex(templateParentFrameworkElement, (int)e.NewValue);
            }
        }

        private static void OnTagPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var frameworkElement = (FrameworkElement)sender;
            // Tag needs a FrameworkElement parent, unlike the other two properties, which only
            // need a UIElement.
            var templateParentFrameworkElement = frameworkElement.TemplatedParent as FrameworkElement;
            if (templateParentFrameworkElement != null)
            {
                templateParentFrameworkElement.Tag = e.NewValue;
            }
        }
    }
}
