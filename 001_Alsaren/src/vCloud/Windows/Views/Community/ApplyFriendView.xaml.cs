namespace vCloud.Windows.Views.Community
{
    /// <summary>
    /// Page shown for IApplyFriendPageViewModel: the request sent to add a friend.
    /// </summary>
    public partial class ApplyFriendView : ClientContentView
    {
        public ApplyFriendView()
        {
            InitializeComponent();
        }
    }
}
