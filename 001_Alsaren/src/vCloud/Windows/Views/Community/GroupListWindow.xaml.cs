namespace vCloud.Windows.Views.Community
{
    /// <summary>
    /// Page shown for IGroupListPageViewModel: the account's groups; a click shows the group's info page.
    /// </summary>
    public partial class GroupListWindow : ModalWindow
    {
        public GroupListWindow() : base(true)
        {
            InitializeComponent();
        }
    }
}
