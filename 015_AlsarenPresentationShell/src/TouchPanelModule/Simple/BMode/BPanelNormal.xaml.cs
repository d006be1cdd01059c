/*
 * Code-behind for the first B mode sub-panel in BPanelCommon's Live list.
 */
using System.Windows.Controls;
using Alsaren.Modules.TouchPanelModule;
using Alsaren.Presentation.Controls.Commons;
using Alsaren.Infrastructure.Enums;

namespace Alsaren.Presentation.Shell.TouchPanelModule.Simple.BMode
{
    /// <summary>
    /// Interaction logic for BPanelNormal.xaml
    /// </summary>
    public partial class BPanelNormal : ModeSubPanel
    {
        public BPanelNormal()
        {
            InitializeComponent();
            // B2DIsShowing is the only B mode value used here without Freezed in its name.
            this.PanelMode = PanelViewModeEnum.B2DIsShowing;
        }
    }
}
