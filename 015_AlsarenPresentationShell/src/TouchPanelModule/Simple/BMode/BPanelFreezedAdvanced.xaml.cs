/*
 * Code-behind for the second B mode sub-panel in BPanelCommon's Freezed list, placed after
 * BPanelFreezed.
 */
using System.Windows.Controls;
using Alsaren.Modules.TouchPanelModule;
using Alsaren.Presentation.Controls.Commons;
using Alsaren.Infrastructure.Enums;

namespace Alsaren.Presentation.Shell.TouchPanelModule.Simple.BMode
{
    /// <summary>
    /// Interaction logic for BPanelFreezedAdvanced.xaml
    /// </summary>
    public partial class BPanelFreezedAdvanced : ModeSubPanel
    {
        public BPanelFreezedAdvanced()
        {
            InitializeComponent();
            // Same B2DIsShowingFreezed value as BPanelFreezed, assigned after the XAML has loaded.
            this.PanelMode = PanelViewModeEnum.B2DIsShowingFreezed;
        }
    }
}
