/*
 * Code-behind for a user control that only loads its XAML layout.
 */
using System.Windows.Controls;

namespace vCloud.Windows.Views.ReportTemplate
{
    /// <summary>
    /// StaticTextView.xaml 的交互逻辑
    /// </summary>
    public partial class StaticTextView : UserControl
    {
        public StaticTextView()
        {
            InitializeComponent();
        }
    }
}
