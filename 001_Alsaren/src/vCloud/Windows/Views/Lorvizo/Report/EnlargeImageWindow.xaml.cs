/*
 * Window whose only code-behind logic is registering its Header element in the base window's
 * CaptionElements list.
 */
using System.Windows;
using vCloud.Windows.Views.Controls;

namespace vCloud.Windows.Views.Lorvizo.Report
{
    /// <summary>
    /// EnlargeImageWindow.xaml 的交互逻辑
    /// </summary>
    public partial class EnlargeImageWindow
    {
        public EnlargeImageWindow()
        {
            InitializeComponent();
            CaptionElements = new FrameworkElement[] { Header };
        }
    }
}
