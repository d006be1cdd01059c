/*
 * Mode sub-panel used for the Srv3D state; its constructor loads the XAML markup and then sets
 * PanelMode to ThreeDPanel.
 */
using System.Windows.Controls;

namespace Alsaren.Presentation.Shell.FourD.D3
{
    /// <summary>
    /// D3SrvPanel.xaml 的交互逻辑
    /// </summary>
    public partial class D3SrvPanel
        : Alsaren.Presentation.Controls.Commons.ModeSubPanel
    {
        public D3SrvPanel()
        {
            this.InitializeComponent();
            this.PanelMode = Infrastructure.Enums.PanelViewModeEnum.ThreeDPanel;
        }      
    }

}
