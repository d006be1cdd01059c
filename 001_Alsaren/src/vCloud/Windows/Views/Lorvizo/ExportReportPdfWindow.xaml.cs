namespace vCloud.Windows.Views.Lorvizo
{
    /// <summary>
    /// Page shown for IExportReportPdfViewModel: reports exported as PDF.
    /// </summary>
    public partial class ExportReportPdfWindow : ModalWindow
    {
        public ExportReportPdfWindow() : base(true)
        {
            InitializeComponent();
        }
    }
}
