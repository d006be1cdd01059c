namespace vCloud.Windows.Views.FrontPage
{
    /// <summary>
    /// Interaction logic for ExamPlayVideoWindow
    /// </summary>
    public partial class ExamPlayVideoWindow : BaseWindow
    {
        /// <summary>
        /// No behaviour beyond the XAML layout.
        /// </summary>
        public ExamPlayVideoWindow()
        {
            InitializeComponent();
        }
    }
}
