/*
 * Code-behind for the ECG trace sub-panel used in the Freezed state; it loads its XAML and marks
 * its panel mode as Freezed.
 */
using System.Windows;
using System.Windows.Controls;
using Alsaren.Presentation.Controls.Commons;
using Alsaren.Infrastructure.Enums;
using Alsaren.Modules.TouchPanelModule.CommonPanel;

namespace Alsaren.Presentation.Shell.TouchPanelModule.TraceMode
{
    /// <summary>
    /// Interaction logic for ECGPanelFreezed.xaml
    /// </summary>
    public partial class ECGPanelFreezed : ModeSubPanel
    {
        public ECGPanelFreezed()
        {
            InitializeComponent();
            this.PanelMode = PanelViewModeEnum.Freezed;
        }
              
    }
}
