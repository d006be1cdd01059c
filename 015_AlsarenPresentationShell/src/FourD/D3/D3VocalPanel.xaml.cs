/*
 * Mode sub-panel used for the Vocal state; its constructor loads the XAML markup and then sets
 * PanelMode to ThreeDPanel.
 */
using System.Windows.Controls;

namespace Alsaren.Presentation.Shell.FourD.D3
{
    /// <summary>
    /// D3VocalPanel.xaml 的交互逻辑
    /// </summary>
    public partial class D3VocalPanel
        : Alsaren.Presentation.Controls.Commons.ModeSubPanel
    {
        public D3VocalPanel()
        {
            this.InitializeComponent();
            this.PanelMode = Infrastructure.Enums.PanelViewModeEnum.ThreeDPanel;
        }      

    }

}
