/*
 * Code-behind for the third B mode live sub-panel, which BPanelCommon adds after BPanelAdvanced
 * whatever the feature settings are.
 */
using System.Windows.Controls;
using Alsaren.Modules.TouchPanelModule;
using Alsaren.Presentation.Controls.Commons;
using Alsaren.Infrastructure.Enums;
namespace Alsaren.Presentation.Shell.TouchPanelModule.Simple.BMode
{
    /// <summary>
    /// Interaction logic for BPanelAdvanced2.xaml
    /// </summary>
    public partial class BPanelAdvanced2 : ModeSubPanel
    {
        public BPanelAdvanced2()
        {
            InitializeComponent();
            // Same B2DIsFreezed mode value as BPanelAdvanced, set only once the XAML has loaded.
            this.PanelMode = PanelViewModeEnum.B2DIsFreezed;
        }
    }
}
