namespace vCloud.Windows.Views.Term
{
    /// <summary>
    /// Interaction logic for TermItemEditorWindow.xaml
    /// </summary>
    public partial class TermItemEditorWindow
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TermItemEditorWindow" /> class.
        /// </summary>
        public TermItemEditorWindow()
            : base(true)
        {
            this.InitializeComponent();
            // Header is given as the caption element, the same way the register window passes
            // HeaderBar.
            this.CaptionElements = new[] { this.Header };
        }
    }
}
