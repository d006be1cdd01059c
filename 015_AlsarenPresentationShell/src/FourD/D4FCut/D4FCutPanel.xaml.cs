/*
 * Code-behind for the D4FCut sub-panel: the constructor only loads its XAML content and leaves
 * PanelMode as ModeSubPanel sets it.
 */
using Alsaren.Presentation.Controls.Commons;

namespace Alsaren.Presentation.Shell.FourD.D4FCut
{
    /// <summary>
    /// D4FCutPanel.xaml 的交互逻辑
    /// </summary>
    public partial class D4FCutPanel : ModeSubPanel
    {
        public D4FCutPanel()
        {
            InitializeComponent();
        }
    }
}
