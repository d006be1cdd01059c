/*
 * Code-behind for the STIC sub-panel: the constructor loads its XAML content and then sets
 * PanelMode to the Adjust view mode.
 */
using Alsaren.Infrastructure.Enums;
using Alsaren.Presentation.Controls.Commons;

namespace Alsaren.Presentation.Shell.FourD.STIC
{
    /// <summary>
    /// SticPanel.xaml 的交互逻辑
    /// </summary>
    public partial class SticPanel : ModeSubPanel 
    {
        public SticPanel()
        {
            InitializeComponent();
            PanelMode = PanelViewModeEnum.Adjust;
        }
    }
}
