/*
 * Code-behind for a modal window whose constructor only loads the content defined in its XAML
 * markup.
 */
namespace vCloud.Windows.Views.Community.Rtc
{
    /// <summary>
    /// MeetingInitiatorWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MeetingInitiatorWindow : ModalWindow
    {
        public MeetingInitiatorWindow() : base(true, null)
        {
            InitializeComponent();
        }
    }
}
