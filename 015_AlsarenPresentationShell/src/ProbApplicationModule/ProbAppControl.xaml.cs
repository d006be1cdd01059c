/*
 * Code-behind of a user control that also owns three attached properties other elements can carry.
 * IsPreferred and IsActiveApplication are flags that default to false and apply only to the
 * element they are set on. ContentMaxHeight defaults to 0 and is registered as inheriting, so an
 * element without its own value reads the nearest ancestor's. The static Get/Set pairs are the
 * accessors XAML resolves for these attached properties.
 */
using System.Windows;
using System.Windows.Controls;

namespace Alsaren.Presentation.Shell.ProbApplicationModule
{
    public partial class ProbAppControl : UserControl
    {
        public static readonly DependencyProperty IsPreferredProperty = DependencyProperty.RegisterAttached("IsPreferred", typeof(bool), typeof(ProbAppControl), new PropertyMetadata(false));

        public static readonly DependencyProperty IsActiveApplicationProperty = DependencyProperty.RegisterAttached("IsActiveApplication", typeof(bool), typeof(ProbAppControl), new PropertyMetadata(false));

        public static readonly DependencyProperty ContentMaxHeightProperty = DependencyProperty.RegisterAttached("ContentMaxHeight", typeof(double), typeof(ProbAppControl), new FrameworkPropertyMetadata(0d, FrameworkPropertyMetadataOptions.Inherits));

        public ProbAppControl()
        {
            InitializeComponent();
        }

        public static bool GetIsPreferred(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsPreferredProperty);
        }

        public static void SetIsPreferred(DependencyObject obj, bool value)
        {
            obj.SetValue(IsPreferredProperty, value);
        }

        public static bool GetIsActiveApplication(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsActiveApplicationProperty);
        }

        public static void SetIsActiveApplication(DependencyObject obj, bool value)
        {
            obj.SetValue(IsActiveApplicationProperty, value);
        }

        public static double GetContentMaxHeight(DependencyObject obj)
        {
            // The cast holds because the property is registered with type double and a double
            // default.
            return (double)obj.GetValue(ContentMaxHeightProperty);
        }

        public static void SetContentMaxHeight(DependencyObject obj, double value)
        {
            obj.SetValue(ContentMaxHeightProperty, value);
        }
    }
}
