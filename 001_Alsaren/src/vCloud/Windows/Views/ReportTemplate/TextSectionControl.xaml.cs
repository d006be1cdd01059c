/*
 * Code-behind for the text section editor, which only loads its XAML.
 */
using System.Windows.Controls;

namespace vCloud.Windows.Views.ReportTemplate
{
    /// <summary>
    /// TextSectionControl.xaml 的交互逻辑
    /// </summary>
    public partial class TextSectionControl : UserControl
    {
        public TextSectionControl()
        {
            InitializeComponent();
        }
    }
}
