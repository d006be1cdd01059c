namespace vCloud.Windows.Views.Term
{
    /// <summary>
    /// ImportTemplateWindow.
    /// </summary>
    public partial class ImportTemplateWindow
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ImportTemplateWindow" /> class.
        /// </summary>
        public ImportTemplateWindow()
            : base(true)
        {
            // The window only builds its XAML-defined content; it has no further logic here.
            this.InitializeComponent();
        }
    }
}
