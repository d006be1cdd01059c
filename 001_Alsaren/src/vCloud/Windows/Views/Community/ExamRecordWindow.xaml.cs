/*
 * Code-behind for a modal window that loads its XAML and then gives the Header element to the base
 * class as its only caption element.
 */
using System.Windows;
using System.Windows.Controls;
using vCloud.Windows.Views.Controls;

namespace vCloud.Windows.Views.Community
{
    /// <summary>
    /// ExamRecordWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ExamRecordWindow : ModalWindow
    {
        public ExamRecordWindow()
            : base(true, null)
        {
            InitializeComponent();
            CaptionElements = new FrameworkElement[] { Header };
        }
    }
}
