/*
 * Scan image view built on ScanImageControlBase; its code-behind only loads XAML.
 */
using Alsaren.Modules.RenderModule.View.Containers.Common;

namespace vCloud.Windows.Views.Display.AlsarenDisplayer
{
    public partial class ImageControl : ScanImageControlBase
    {
        public ImageControl()
        {
            InitializeComponent();
        }
    }
}
