/*
 * Code-behind for the section tools control; its constructor only loads the XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace vCloud.Windows.Views.ReportTemplate
{
    /// <summary>
    /// SectionToolsControl.xaml 的交互逻辑
    /// </summary>
    public partial class SectionToolsControl : UserControl
    {
        public SectionToolsControl()
        {
            InitializeComponent();
        }
    }
}
