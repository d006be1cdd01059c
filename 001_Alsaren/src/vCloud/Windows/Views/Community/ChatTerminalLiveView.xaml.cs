namespace vCloud.Windows.Views.Community
{
    /// <summary>
    /// ChatTerminalLiveView.xaml 的交互逻辑
    /// </summary>
    public partial class ChatTerminalLiveView
    {
        /// <summary>
        /// Initializes an instance of the <see cref="ChatTerminalLiveView"/> class.
        /// </summary>
        public ChatTerminalLiveView()
        {
            // This view has only its markup; nothing else is set up here.
            this.InitializeComponent();
        }
    }
}
