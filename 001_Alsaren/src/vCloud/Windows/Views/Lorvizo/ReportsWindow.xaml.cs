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

        /// <summary>
        /// The chat's review (ShareExamRecordPageViewModel) selects the record once the show returns, which fills the list.
        /// </summary>
        protected override bool ShowsAsDialog => false;
    }
}
