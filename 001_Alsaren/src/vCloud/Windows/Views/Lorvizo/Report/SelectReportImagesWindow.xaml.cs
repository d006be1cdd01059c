namespace vCloud.Windows.Views.Lorvizo.Report
{
    /// <summary>
    /// Page shown for ISelectReportImagesPageViewModel: the report editor's image tabs (local and remote images, OB
    /// graphs, worksheets), each image checked into the report or out of it.
    /// </summary>
    public partial class SelectReportImagesWindow : ModalWindow
    {
        public SelectReportImagesWindow() : base(true)
        {
            InitializeComponent();
        }
    }
}
