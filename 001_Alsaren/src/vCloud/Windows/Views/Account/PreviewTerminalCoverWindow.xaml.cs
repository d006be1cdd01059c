namespace vCloud.Windows.Views.Account
{
    /// <summary>
    /// Page shown for IPreviewTerminalCoverPageViewModel: the picture picked for a terminal's cover, which Confirm sets.
    /// </summary>
    public partial class PreviewTerminalCoverWindow
    {
        public PreviewTerminalCoverWindow() : base(true)
        {
            InitializeComponent();
            CaptionElements = new[] { Header };
        }
    }
}
