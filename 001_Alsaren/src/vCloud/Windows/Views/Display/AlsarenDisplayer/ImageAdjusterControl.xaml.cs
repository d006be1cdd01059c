/*
 * Loads its XAML and sets a new ImageAdjusterViewModel as data context, replacing any inherited
 * one.
 */
using vCloud.Windows.Displayers.AlsarenDisplayer.ViewModels;

namespace vCloud.Windows.Views.Display.AlsarenDisplayer
{
    public partial class ImageAdjusterControl
    {
        public ImageAdjusterControl()
        {
            InitializeComponent();
            this.DataContext = new ImageAdjusterViewModel();
        }
    }
}
