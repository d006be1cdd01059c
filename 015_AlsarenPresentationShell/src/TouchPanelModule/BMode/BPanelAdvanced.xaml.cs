/*
 * Defines the second of the BMode common panel's Live sub-panels, tagging itself with the Advanced
 * view mode once its XAML is built.
 */
using Alsaren.Infrastructure.Enums;
using Alsaren.Presentation.Controls.Commons;

namespace Alsaren.Presentation.Shell.TouchPanelModule.BMode
{
    /// <summary>
    /// Interaction logic for BPanelAdvanced.xaml
    /// </summary>
    public partial class BPanelAdvanced : ModeSubPanel
    {
        public BPanelAdvanced()
        {
            InitializeComponent();
            PanelMode = PanelViewModeEnum.Advanced;
        }
    }
}
