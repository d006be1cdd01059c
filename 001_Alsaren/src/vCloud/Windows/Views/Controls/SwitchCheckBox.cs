/*
 * Adds two brush dependency properties to a CheckBox, one for the switched-on background and one
 * for the switched-off background, both null by default. The class never applies them itself, so
 * their values show only where a style or template binds to them.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace vCloud.Windows.Views.Controls
{
    public class SwitchCheckBox : CheckBox
    {
        public static readonly DependencyProperty SwitchOnBackgroundProperty =
            DependencyProperty.Register("SwitchOnBackground", typeof(Brush), typeof(SwitchCheckBox),
                new PropertyMetadata(null));
        public Brush SwitchOnBackground
        {
            get => (Brush) GetValue(SwitchOnBackgroundProperty);
            set =>SetValue(SwitchOnBackgroundProperty, value);
        }
        public static readonly DependencyProperty SwitchOffBackgroundProperty =
            DependencyProperty.Register("SwitchOffBackground", typeof(Brush), typeof(SwitchCheckBox),
                new PropertyMetadata(null));
        public Brush SwitchOffBackground
        {
            get => (Brush) GetValue(SwitchOffBackgroundProperty);
            set => SetValue(SwitchOffBackgroundProperty, value);
        }
    }
}
