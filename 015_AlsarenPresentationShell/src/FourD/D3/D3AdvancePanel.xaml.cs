/*
 * Mode sub-panel whose constructor loads its markup and then sets PanelMode to D3AdvancePanel,
 * unlike its sibling panels, which use ThreeDPanel.
 */
using System.Windows.Controls;

namespace Alsaren.Presentation.Shell.FourD.D3
{
    /// <summary>
    /// D3AdvancePanel.xaml 的交互逻辑
    /// </summary>
    public partial class D3AdvancePanel
        : Alsaren.Presentation.Controls.Commons.ModeSubPanel
    {
        public D3AdvancePanel()
        {
            this.InitializeComponent();
            this.PanelMode = Infrastructure.Enums.PanelViewModeEnum.D3AdvancePanel;
        }
    }

}
