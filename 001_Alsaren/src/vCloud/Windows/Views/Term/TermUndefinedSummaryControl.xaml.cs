/*
 * Code-behind for a summary control that only loads its XAML layout.
 */
using System.Windows.Controls;

namespace vCloud.Windows.Views.Term
{
    /// <summary>
    /// TermUndefinedSummaryControl.xaml 的交互逻辑
    /// </summary>
    public partial class TermUndefinedSummaryControl : UserControl
    {
        public TermUndefinedSummaryControl()
        {
            InitializeComponent();
        }
    }
}
