/*
 * Code-behind for the icon annotation control, which only loads its XAML-defined content.
 */
using System.Windows.Controls;

namespace vCloud.Windows.Views.Display.AlsarenDisplayer.Comment
{
    /// <summary>
    /// RdIconAnnotationUC.xaml 的交互逻辑
    /// </summary>
    public partial class RdIconAnnotationUC : UserControl
    {
        public RdIconAnnotationUC()
        {
            InitializeComponent();
        }
    }
}
