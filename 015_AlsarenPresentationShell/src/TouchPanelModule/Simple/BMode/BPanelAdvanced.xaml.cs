/*
 * Code-behind for a B mode sub-panel that BPanelCommon places in its Live list, right after
 * BPanelNormal.
 */
using System.Windows.Controls;
using Alsaren.Modules.TouchPanelModule;
using Alsaren.Presentation.Controls.Commons;
using Alsaren.Infrastructure.Enums;

namespace Alsaren.Presentation.Shell.TouchPanelModule.Simple.BMode
{
    /// <summary>
    /// Interaction logic for BPanelAdvanced.xaml
    /// </summary>
    public partial class BPanelAdvanced : ModeSubPanel
    {
        public BPanelAdvanced()
        {
            InitializeComponent();
            // Set after InitializeComponent; BPanelAdvanced2 carries the same B2DIsFreezed value.
            this.PanelMode = PanelViewModeEnum.B2DIsFreezed;
        }
    }
}
