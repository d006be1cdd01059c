/*
 * Mode sub-panel used for the InProgress3D state; its constructor loads the markup, then sets
 * PanelMode to ThreeDPanel.
 */
using System.Windows.Controls;

namespace Alsaren.Presentation.Shell.FourD.D3
{
    /// <summary>
    /// D3InProgressPanel.xaml 的交互逻辑
    /// </summary>
    public partial class D3InProgressPanel
        : Alsaren.Presentation.Controls.Commons.ModeSubPanel
    {
        public D3InProgressPanel()
        {
            this.InitializeComponent();
            this.PanelMode = Infrastructure.Enums.PanelViewModeEnum.ThreeDPanel;
        }      
    }

}
