namespace vCloud.Windows.Views.Lorvizo.Report
{
    /// <summary>
    /// Page shown for ITermCarouselPageViewModel: the diagnosis terms of the default template by category and
    /// application, found by keyword; a checked term goes to the report's description or summary.
    /// </summary>
    public partial class TermCarouselWindow : ModalWindow
    {
        public TermCarouselWindow() : base(true)
        {
            InitializeComponent();
        }
    }
}
