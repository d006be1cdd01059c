/*
 * Code-behind that only loads the control's markup, with no event handling or state.
 */
using System.Windows.Controls;

namespace vCloud.Windows.Views.ReportTemplate
{
    /// <summary>
    /// InputImageView.xaml 的交互逻辑
    /// </summary>
    public partial class InputImageView : UserControl
    {
        public InputImageView()
        {
            InitializeComponent();
        }
    }
}
