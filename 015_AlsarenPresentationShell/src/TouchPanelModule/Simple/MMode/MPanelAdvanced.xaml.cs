/*
 * Code-behind for the second M mode sub-panel, listed after MPanelNormal in MPanelCommon's Live
 * list.
 */
using System.Windows.Controls;
using Alsaren.Modules.TouchPanelModule;
using Alsaren.Presentation.Controls.Commons;
using Alsaren.Infrastructure.Enums;
namespace Alsaren.Presentation.Shell.TouchPanelModule.Simple.MMode
{
    /// <summary>
    /// Interaction logic for MPanelAdvanced.xaml
    /// </summary>
    public partial class MPanelAdvanced : ModeSubPanel
    {
        public MPanelAdvanced()
        {
            InitializeComponent();
            // Follows the same pattern as BPanelAdvanced, but with the M2DIsFreezed value.
            this.PanelMode = PanelViewModeEnum.M2DIsFreezed;
        }
    }
}
