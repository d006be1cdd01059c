namespace vCloud.Windows.Views.Account
{
    /// <summary>
    /// Page shown for ISelectOrganizationPageViewModel: the organizations a new terminal may join, or a new one by name
    /// and description.
    /// </summary>
    public partial class SelectOrganizationWindow : ModalWindow
    {
        public SelectOrganizationWindow() : base(true)
        {
            InitializeComponent();
        }
    }
}
