/*
 * Modal window code-behind that only loads its XAML; unlike the other dialogs here, it sets no
 * caption elements.
 */
using System.Windows;

namespace vCloud.Windows.Views.Teaching
{
    /// <summary>
    /// Interaction logic for ImageProcessView.xaml
    /// </summary>
    public partial class ImageProcessView : ModalWindow
    {
        public ImageProcessView()
            : base(true, null)
        {
            InitializeComponent();
        }
    }
}
