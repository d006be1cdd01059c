/*
 * Defines the second Live sub-panel of the CFPDI common panel, tagging itself with the Advanced
 * view mode after its XAML content is built.
 */
using Alsaren.Infrastructure.Enums;
using Alsaren.Presentation.Controls.Commons;

namespace Alsaren.Presentation.Shell.TouchPanelModule.CFPDIMode
{
    /// <summary>
    /// Interaction logic for CFPDIPanelAdvanced.xaml
    /// </summary>
    public partial class CFPDIPanelAdvanced : ModeSubPanel
    {
        public CFPDIPanelAdvanced()
        {
            InitializeComponent();
            PanelMode = PanelViewModeEnum.Advanced;
        }
    }
}
