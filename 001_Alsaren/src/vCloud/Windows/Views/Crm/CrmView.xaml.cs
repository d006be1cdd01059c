namespace vCloud.Windows.Views.Crm
{
    /// <summary>
    /// Page shown for ICrmViewModel: the CRM plugin's page.
    /// </summary>
    public partial class CrmView : ClientContentView
    {
        public CrmView()
        {
            InitializeComponent();
        }
    }
}
