/*
 * Code-behind for a mode sub-panel: the constructor loads the XAML content and then switches the
 * panel into the Adjust view mode.
 */
using Alsaren.Infrastructure.Enums;
using Alsaren.Presentation.Controls.Commons;

namespace Alsaren.Presentation.Shell.FourD.D3
{
    /// <summary>
    /// D3FreeViewPanel.xaml 的交互逻辑
    /// </summary>
    public partial class D3FreeViewPanel : ModeSubPanel
    {
        public D3FreeViewPanel()
        {
            InitializeComponent();
            PanelMode = PanelViewModeEnum.Adjust;
        }
    }
}
