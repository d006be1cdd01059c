/*
 * Code-behind for the D4MCut sub-panel: the constructor only loads its XAML content and leaves
 * PanelMode as ModeSubPanel sets it.
 */
using Alsaren.Presentation.Controls.Commons;

namespace Alsaren.Presentation.Shell.FourD.D4MCut
{
    /// <summary>
    /// D4MCutPanel.xaml 的交互逻辑
    /// </summary>
    public partial class D4MCutPanel : ModeSubPanel
    {
        public D4MCutPanel()
        {
            InitializeComponent();
        }
    }
}
