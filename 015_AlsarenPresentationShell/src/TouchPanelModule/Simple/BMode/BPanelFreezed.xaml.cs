/*
 * Code-behind for the first B mode sub-panel in BPanelCommon's Freezed list.
 */
using System.Windows.Controls;
using Alsaren.Modules.TouchPanelModule;
using Alsaren.Presentation.Controls.Commons;
using Alsaren.Infrastructure.Enums;

namespace Alsaren.Presentation.Shell.TouchPanelModule.Simple.BMode
{
    /// <summary>
    /// Interaction logic for BPanelFreezed.xaml
    /// </summary>
    public partial class BPanelFreezed : ModeSubPanel
    {
        public BPanelFreezed()
        {
            InitializeComponent();
            // Uses B2DIsShowingFreezed, shared with BPanelFreezedAdvanced, rather than the
            // B2DIsFreezed value of the live advanced panels.
            this.PanelMode = PanelViewModeEnum.B2DIsShowingFreezed;
        }
    }
}
