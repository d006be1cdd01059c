namespace vCloud.Windows.Views.Community
{
    /// <summary>
    /// ChatView.xaml 的交互逻辑
    /// </summary>
    public partial class ChatView
    {
        /// <summary>
        /// 初始化 ChatView 的实例。
        /// </summary>
        public ChatView()
        {
            // This view only loads its markup and has no behavior of its own.
            this.InitializeComponent();
        }
    }
}
