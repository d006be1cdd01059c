/*
 * Code-behind for the first M mode sub-panel in MPanelCommon's Live list.
 */
using System.Windows.Controls;
using Alsaren.Modules.TouchPanelModule;
using Alsaren.Presentation.Controls.Commons;
using Alsaren.Infrastructure.Enums;
namespace Alsaren.Presentation.Shell.TouchPanelModule.Simple.MMode
{
    /// <summary>
    /// Interaction logic for MPanelNormal.xaml
    /// </summary>
    public partial class MPanelNormal : ModeSubPanel
    {
        public MPanelNormal()
        {
            InitializeComponent();
            // M2DIsShowing pairs with the M2DIsFreezed value that MPanelAdvanced sets.
            this.PanelMode = PanelViewModeEnum.M2DIsShowing;
        }
    }
}
