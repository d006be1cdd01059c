/*
 * Sets up a course detail window whose Header element acts as its caption area and which is owned
 * by the main window instance.
 */
using System.Windows;

namespace vCloud.Windows.Views.Teaching
{
    /// <summary>
    /// CourseDetailWindow.xaml 的交互逻辑
    /// </summary>
    public partial class CourseDetailWindow
    {
        public CourseDetailWindow()
        {
            InitializeComponent();

            CaptionElements = new FrameworkElement[] { Header };

            Owner = MainWindow.Instance;
        }
    }
}
