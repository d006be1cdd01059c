/*
 * Defines the only sub-panel that the CFPDI common panel registers for the Freezed state, tagging
 * itself with the Freezed view mode.
 */
using Alsaren.Infrastructure.Enums;
using Alsaren.Presentation.Controls.Commons;

namespace Alsaren.Presentation.Shell.TouchPanelModule.CFPDIMode
{
    /// <summary>
    /// Interaction logic for CFPDIPanelFreezed.xaml
    /// </summary>
    public partial class CFPDIPanelFreezed : ModeSubPanel
    {
        public CFPDIPanelFreezed()
        {
            InitializeComponent();
            PanelMode = PanelViewModeEnum.Freezed;
        }
    }
}
