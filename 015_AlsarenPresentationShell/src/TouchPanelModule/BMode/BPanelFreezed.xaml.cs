/*
 * Defines the only sub-panel that the BMode common panel registers for the Freezed state, tagging
 * itself with the Freezed view mode.
 */
using Alsaren.Infrastructure.Enums;
using Alsaren.Presentation.Controls.Commons;

namespace Alsaren.Presentation.Shell.TouchPanelModule.BMode
{
    /// <summary>
    /// Interaction logic for BPanelFreezed.xaml
    /// </summary>
    public partial class BPanelFreezed : ModeSubPanel
    {
        public BPanelFreezed()
        {
            InitializeComponent();
            PanelMode = PanelViewModeEnum.Freezed;
        }
    }
}
