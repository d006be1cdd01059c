namespace vCloud.Windows.Views.WorkOrder
{
    /// <summary>
    /// Page shown for IWorkOrderPageViewModel: one work order, new or edited.
    /// </summary>
    public partial class WorkOrderView : ModalWindow
    {
        public WorkOrderView() : base(true)
        {
            InitializeComponent();
        }
    }
}
