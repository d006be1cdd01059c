/*
 * A modal window whose Header element is registered as its caption area.
 */
namespace vCloud.Windows.Views.CartSystem.Network
{
    /// <summary>
    /// AutoStartUpWindow.xaml 的交互逻辑
    /// </summary>
    public partial class AutoStartUpWindow : ModalWindow
    {
        public AutoStartUpWindow() : base(true)
        {
            this.InitializeComponent();
            this.CaptionElements = new[] { this.Header };
        }
    }
}
