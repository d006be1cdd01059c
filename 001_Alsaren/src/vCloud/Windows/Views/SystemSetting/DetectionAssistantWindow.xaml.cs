/*
 * Code-behind for the detection assistant modal window, which passes true to the ModalWindow base
 * constructor and loads its XAML.
 */
using vCloud.Windows.Views.Controls;

namespace vCloud.Windows.Views.SystemSetting
{
    /// <summary>
    /// DetectionAssistantWindow.xaml 的交互逻辑
    /// </summary>
    public partial class DetectionAssistantWindow : ModalWindow
    {
        public DetectionAssistantWindow():base(true)
        {
            InitializeComponent();
        }
    }
}
