/*
 * A modal window owned by the main window that shows download status, with its Header element
 * serving as the draggable caption area.
 */
namespace vCloud.Windows.Views.Lorvizo
{
    /// <summary>
    /// DownloadStatusWindow.xaml 的交互逻辑
    /// </summary>
    public partial class DownloadStatusWindow : ModalWindow
    {
        public DownloadStatusWindow() : base(true, null)
        {
            Owner = MainWindow.Instance;
            InitializeComponent();

            CaptionElements = new[] { Header };
        }
    }
}
