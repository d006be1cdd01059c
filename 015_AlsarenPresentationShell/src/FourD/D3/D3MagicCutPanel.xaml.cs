/*
 * Code-behind for a mode sub-panel: the constructor builds the XAML-defined content first, then
 * sets PanelMode to the Adjust view mode.
 */
using Alsaren.Infrastructure.Enums;
using Alsaren.Presentation.Controls.Commons;


namespace Alsaren.Presentation.Shell.FourD.D3
{
    /// <summary>
    /// D3MagicCutPanel.xaml 的交互逻辑
    /// </summary>
    public partial class D3MagicCutPanel : ModeSubPanel
    {
        public D3MagicCutPanel()
        {
            InitializeComponent();
            PanelMode = PanelViewModeEnum.Adjust;
        }
    }
}
