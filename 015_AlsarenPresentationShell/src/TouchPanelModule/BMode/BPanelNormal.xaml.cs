/*
 * Defines the first of the BMode common panel's Live sub-panels, tagging itself with the Normal
 * view mode once its XAML is built.
 */
using Alsaren.Infrastructure.Enums;
using Alsaren.Presentation.Controls.Commons;

namespace Alsaren.Presentation.Shell.TouchPanelModule.BMode
{
    /// <summary>
    /// Interaction logic for BPanelNormal.xaml
    /// </summary>
    public partial class BPanelNormal : ModeSubPanel
    {
        public BPanelNormal()
        {
            InitializeComponent();
            PanelMode = PanelViewModeEnum.Normal;
        }
    }
}
