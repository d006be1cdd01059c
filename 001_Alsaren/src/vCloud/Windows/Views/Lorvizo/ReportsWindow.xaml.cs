namespace vCloud.Windows.Views.Lorvizo
{
    /// <summary>
    /// Page shown for IReportsPageViewModel: the reports of an exam record shared in a chat (ReportsView) in a window
    /// of its own.
    /// </summary>
    public partial class ReportsWindow : ModalWindow
    {
        public ReportsWindow() : base(true)
        {
            InitializeComponent();
        }
    }
}
