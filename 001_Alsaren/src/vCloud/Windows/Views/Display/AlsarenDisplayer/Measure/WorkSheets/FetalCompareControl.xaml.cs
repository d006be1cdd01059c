/*
 * Code-behind for a WPF user control; its constructor only loads the control's XAML-defined
 * content through InitializeComponent.
 */
using System.Windows.Controls;

namespace vCloud.Windows.Views.Display.AlsarenDisplayer.Measure.WorkSheets
{
    /// <summary>
    /// FetalCompareControl.xaml 的交互逻辑
    /// </summary>
    public partial class FetalCompareControl : UserControl
    {
        public FetalCompareControl()
        {
            InitializeComponent();
        }
    }
}
