/*
 * Code-behind for the image section editor; its constructor only loads the XAML layout.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using Alsaren.IUS.Common.Utilities;

namespace vCloud.Windows.Views.ReportTemplate
{
    /// <summary>
    /// ImageSectionControl.xaml 的交互逻辑
    /// </summary>
    public partial class ImageSectionControl : UserControl
    {
        public ImageSectionControl()
        {
            InitializeComponent();
        }
    }
}
