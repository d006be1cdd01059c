/*
 * Code-behind for a measurement area control; the constructor only builds its visual tree from
 * markup.
 */
using System.Windows.Controls;

namespace vCloud.Windows.Views.Display.CarotidDisplay.Measure
{
    /// <summary>
    /// MeasureAreaControl.xaml 的交互逻辑。
    /// </summary>
    public partial class MeasureAreaControl : UserControl
    {
        public MeasureAreaControl()
        {
            InitializeComponent();
        }
    }
}
