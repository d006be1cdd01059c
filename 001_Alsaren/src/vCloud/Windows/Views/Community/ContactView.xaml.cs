namespace vCloud.Windows.Views.Community
{
    /// <summary>
    /// Page shown for IContactProfilePageViewModel: a contact's profile in the community area.
    /// </summary>
    public partial class ContactView : ClientContentView
    {
        public ContactView()
        {
            InitializeComponent();
        }
    }
}
