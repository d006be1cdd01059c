/*
 * Builds the control's XAML content and subscribes to its own DataContextChanged event. No other
 * logic runs here.
 */
using System.Windows;
using System.Windows.Controls;

namespace vCloud.Windows.Views.Controls
{
    /// <summary>
    /// OrganizationBasicInfo.xaml 的交互逻辑
    /// </summary>
    public partial class OrganizationBasicInfo : UserControl
    {
        public OrganizationBasicInfo()
        {
            InitializeComponent();

            DataContextChanged += OnDataContextChanged;
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
        }
    }
}
