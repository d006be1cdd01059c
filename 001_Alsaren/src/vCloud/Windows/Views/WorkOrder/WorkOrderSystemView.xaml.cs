namespace vCloud.Windows.Views.WorkOrder
{
    /// <summary>
    /// Page shown for IWorkOrderSystemPageViewModel: the work-order list of the work-order plugin.
    /// </summary>
    public partial class WorkOrderSystemView : ClientContentView
    {
        public WorkOrderSystemView()
        {
            InitializeComponent();
        }
    }
}
