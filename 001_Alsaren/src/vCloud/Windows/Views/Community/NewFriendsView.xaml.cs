namespace vCloud.Windows.Views.Community
{
    using Alsaren.vCloud.Common.Client.Shared.Plugins.Community.ViewModels;

    /// <summary>
    /// NewFriendsView.xaml 的交互逻辑
    /// </summary>
    public partial class NewFriendsView
    {
        /// <summary>
        /// 初始化 NewFriendsView 的实例。
        /// </summary>
        public NewFriendsView()
        {
            this.InitializeComponent();

            // Each instance creates its own page view model instead of receiving one from outside.
            this.ViewModel = new NewFriendsPageViewModel();
        }
    }
}
