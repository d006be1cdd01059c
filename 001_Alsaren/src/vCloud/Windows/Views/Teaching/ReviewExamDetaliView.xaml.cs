/*
 * Code-behind that builds its XAML and then makes Header the single caption element, which works
 * only once InitializeComponent has created Header.
 */
namespace vCloud.Windows.Views.Teaching
{
    /// <summary>
    /// ReviewExamDetaliView.xaml 的交互逻辑
    /// </summary>
    public partial class ReviewExamDetaliView
    {
        public ReviewExamDetaliView()
        {
            InitializeComponent();
            this.CaptionElements = new System.Windows.FrameworkElement[] { this.Header };
        }
    }
}
