/*
 * Code-behind for a modal preview window whose constructor loads the XAML and then hands Header to
 * ModalWindow as its caption element.
 */
using System.Windows;
using System.Windows.Controls;
using Alsaren.Infrastructure;
using Alsaren.vCloud.Report;

namespace vCloud.Windows.Views.Community
{
    /// <summary>
    /// SendImagePreviewWindow.xaml 的交互逻辑
    /// </summary>
    public partial class SendImagePreviewWindow : ModalWindow
    {
        public SendImagePreviewWindow()
        {
            InitializeComponent();

            // Header comes from the XAML, so this must follow InitializeComponent.
            CaptionElements = new FrameworkElement[] { this.Header, };
        }
    }
}
