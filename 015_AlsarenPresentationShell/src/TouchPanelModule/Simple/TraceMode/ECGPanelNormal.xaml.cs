/*
 * Code-behind for the only sub-panel that ECGPanelCommon registers, in its Live list.
 */
using System.Windows.Controls;
using Alsaren.Modules.TouchPanelModule;
using Alsaren.Presentation.Controls.Commons;
using Alsaren.Infrastructure.Enums;
namespace Alsaren.Presentation.Shell.TouchPanelModule.Simple.TraceMode
{
    /// <summary>
    /// Interaction logic for ECGPanelNormal.xaml
    /// </summary>
    public partial class ECGPanelNormal : ModeSubPanel
    {
        public ECGPanelNormal()
        {
            InitializeComponent();
            // ECGIsShowing parallels the B2DIsShowing and M2DIsShowing values of the normal B and
            // M panels.
            this.PanelMode = PanelViewModeEnum.ECGIsShowing;
        }
    }
}
