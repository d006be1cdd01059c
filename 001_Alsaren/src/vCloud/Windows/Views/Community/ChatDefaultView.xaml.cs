namespace vCloud.Windows.Views.Community
{
    /// <summary>
    /// ChatDefaultView.xaml 的互動邏輯
    /// </summary>
    public partial class ChatDefaultView
    {
        /// <summary>
        /// Initializes an instance of the <see cref="ChatDefaultView"/> class.
        /// </summary>
        public ChatDefaultView()
        {
            // The default view shown in the chat area; it has only the markup.
            this.InitializeComponent();
        }
    }
}
