/*
 * Window whose left and right headers are both registered as caption elements once the XAML has
 * loaded.
 */
using System.Windows;

namespace vCloud.Windows.Views.Live
{
    /// <summary>
    /// ShareWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ShareWindow
    {
        public ShareWindow() : base(true)
        {
            InitializeComponent(); 

            CaptionElements = new FrameworkElement[] { LeftHeader, RightHeader };
        }
    }
}
