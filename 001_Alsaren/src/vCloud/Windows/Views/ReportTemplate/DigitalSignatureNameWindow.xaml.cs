/*
 * Modal window that sets the main window as its owner and registers its Header element as the
 * caption element; its content comes from the XAML.
 */
using vCloud.Windows.Views.Controls;

namespace vCloud.Windows.Views.ReportTemplate
{
    /// <summary>
    /// DigitalSignatureNameWindow.xaml 的交互逻辑
    /// </summary>
    public partial class DigitalSignatureNameWindow : ModalWindow
    {
        public DigitalSignatureNameWindow(): base(true)
        {
            InitializeComponent();

            CaptionElements = new System.Windows.FrameworkElement[] { Header };
            Owner = MainWindow.Instance;
        }
    }
}
