/*
 * Code-behind for a user control that loads its XAML and gives each instance its own new
 * ImageAdjusterViewModel as data context.
 */
using System.Windows.Controls;
using vCloud.Windows.Displayers.CarotidDisplayer.ViewModels;

namespace vCloud.Windows.Views.Display.CarotidDisplay
{
    /// <summary>
    /// ImageParamSettingControl.xaml 的交互逻辑
    /// </summary>
    public partial class ImageParamSettingControl : UserControl
    {
        public ImageParamSettingControl()
        {
            InitializeComponent();
            DataContext = new ImageAdjusterViewModel();
        }
    }
}
