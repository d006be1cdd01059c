/*
 * Defines the only sub-panel that the EI common panel registers for the Freezed state, tagging
 * itself with the Freezed view mode.
 */
using Alsaren.Infrastructure.Enums;
using Alsaren.Presentation.Controls.Commons;

namespace Alsaren.Presentation.Shell.TouchPanelModule.EIMode
{
    /// <summary>
    /// Interaction logic for EIPanelFreezed.xaml
    /// </summary>
    public partial class EIPanelFreezed : ModeSubPanel
    {
        public EIPanelFreezed()
        {
            InitializeComponent();
            PanelMode = PanelViewModeEnum.Freezed;
        }
    }
}
