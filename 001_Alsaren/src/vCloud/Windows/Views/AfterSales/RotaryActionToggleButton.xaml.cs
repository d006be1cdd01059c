/*
 * User control whose only code adds a bool dependency property, RepeatButtonEnabled, for its XAML
 * to bind; it defaults to false.
 */
using System.Windows;
using System.Windows.Controls;

namespace vCloud.Windows.Views.AfterSales
{
    /// <summary>
    /// RotaryActionToggleButton.xaml 的互動邏輯
    /// </summary>
    public partial class RotaryActionToggleButton : UserControl
    {
        /// <summary>
        /// Registered under the same name as the CLR wrapper, so XAML bindings and
        /// GetValue/SetValue reach the same value.
        /// </summary>
        public static readonly DependencyProperty RepeatButtonEnabledProperty = DependencyProperty.Register(
            "RepeatButtonEnabled", typeof(bool), typeof(RotaryActionToggleButton), new PropertyMetadata(false));

        public bool RepeatButtonEnabled
        {
            get { return (bool)GetValue(RepeatButtonEnabledProperty); }
            set { SetValue(RepeatButtonEnabledProperty, value); }
        }
        public RotaryActionToggleButton()
        {
            InitializeComponent();
        }

  
    }
}
