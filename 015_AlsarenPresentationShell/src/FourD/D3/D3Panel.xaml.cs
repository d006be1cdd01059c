/*
 * Mode sub-panel shared by the Pre3D and render states; its constructor loads the markup, then
 * sets PanelMode to ThreeDPanel.
 */
using System.Windows.Controls;

namespace Alsaren.Presentation.Shell.FourD.D3
{
    /// <summary>
    /// D3Panel.xaml 的交互逻辑
    /// </summary>
    public partial class D3Panel
       : Alsaren.Presentation.Controls.Commons.ModeSubPanel
    {
        public D3Panel()
        {
            this.InitializeComponent();
            this.PanelMode = Infrastructure.Enums.PanelViewModeEnum.ThreeDPanel;
        }      
    }
}
