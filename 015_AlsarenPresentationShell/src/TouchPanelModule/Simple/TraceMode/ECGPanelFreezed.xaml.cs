/*
 * Code-behind for an ECG trace sub-panel that loads its XAML and tags itself with a panel mode.
 */
using System.Windows.Controls;
using Alsaren.Modules.TouchPanelModule;
using Alsaren.Presentation.Controls.Commons;
using Alsaren.Infrastructure.Enums;
namespace Alsaren.Presentation.Shell.TouchPanelModule.Simple.TraceMode
{
    /// <summary>
    /// Interaction logic for ECGPanelFreezed.xaml
    /// </summary>
    public partial class ECGPanelFreezed : ModeSubPanel
    {
        public ECGPanelFreezed()
        {
            InitializeComponent();
            // SubPanelFreeze is a general value, unlike the mode-specific B2D and M2D freeze
            // values the other panels use.
            this.PanelMode = PanelViewModeEnum.SubPanelFreeze;
        }
    }
}
