/*
 * A modal network settings window whose Header element is set as the caption area.
 */
namespace vCloud.Windows.Views.CartSystem.Network
{
    /// <summary>
    /// NetworkSettingWindow.xaml 的交互逻辑
    /// </summary>
    public partial class NetworkSettingWindow : ModalWindow
    {
        public NetworkSettingWindow() : base(true)
        {
            this.InitializeComponent();
            this.CaptionElements = new[] { this.Header };
        }
    }
}
