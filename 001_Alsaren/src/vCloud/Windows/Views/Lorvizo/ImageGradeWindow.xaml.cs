/*
 * Modal window without a close button, owned by the given window, with its `Header` element
 * registered as the caption element.
 */
using System.Windows;

namespace vCloud.Windows.Views.Lorvizo
{
    /// <summary>
    /// Interaction logic for ImageGradeWindow.xaml
    /// </summary>
    public partial class ImageGradeWindow : ModalWindow
    {
        public ImageGradeWindow(Window ownerWindow)
            : base(displayCloseButton: false, ownerWindow: ownerWindow)
        {
            InitializeComponent();

            CaptionElements = new FrameworkElement[] { Header };
        }
    }
}
