namespace vCloud.Windows.Views.Lorvizo.Report
{
    /// <summary>
    /// Page shown for IPrintReportPageViewModel: a report sent to a printer.
    /// </summary>
    public partial class PrintReportWindow : ModalWindow
    {
        public PrintReportWindow() : base(true)
        {
            InitializeComponent();
        }
    }
}
