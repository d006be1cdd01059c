/*
 * Code-behind for a user control whose only logic is loading its XAML layout in the constructor.
 */
using System.Windows.Controls;

namespace vCloud.Windows.Views.Training.Controls
{
    /// <summary>
    /// CameraConfigView.xaml 的交互逻辑
    /// </summary>
    public partial class CameraConfigView : UserControl
    {
        public CameraConfigView()
        {
            InitializeComponent();
        }
    }
}
