/*
 * Modal window for previewing an image; it passes true to the ModalWindow constructor and only
 * loads its XAML content.
 */
using System.Windows;
using System.Windows.Controls;
using vCloud.Windows.Views.Controls;

namespace vCloud.Windows.Views.Teaching
{
    /// <summary>
    /// ImagePreviewView.xaml 的交互逻辑
    /// </summary>
    public partial class ImagePreviewView : ModalWindow
    {
        public ImagePreviewView() : base(true)
        {
            InitializeComponent();
        }
    }
}
