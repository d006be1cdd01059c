/*
 * Code-behind for a window that builds its XAML, registers Header as its caption element, and
 * closes itself from the cancel button handler.
 */
namespace vCloud.Windows.Views.Teaching
{
    /// <summary>
    /// AllocateAssistantView.xaml 的交互逻辑
    /// </summary>
    public partial class AllocateAssistantView
    {
        public AllocateAssistantView()
        {
            InitializeComponent();
            this.CaptionElements = new System.Windows.FrameworkElement[] { this.Header };
        }

        private void CancelButtonClick(object sender, System.Windows.RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
