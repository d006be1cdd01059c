/*
 * Builds the ECG trace touch panel with a single Live sub-panel and hands it to the
 * modeCommonPanel declared in XAML.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Alsaren.Presentation.Controls.Commons;
using Alsaren.Modules.TouchPanelModule;
using System.Windows.Threading;
using Alsaren.Presentation.Shell.TouchPanelModule.CommonPanel;
using Alsaren.Modules.TouchPanelModule.CommonPanel;
using Alsaren.Models.Base;
namespace Alsaren.Presentation.Shell.TouchPanelModule.Simple.TraceMode
{
    /// <summary>
    /// Interaction logic for ECGPanelCommon.xaml
    /// </summary>
    public partial class ECGPanelCommon : UserControl
    {
        public ECGPanelCommon()
        {
            InitializeComponent();

            Dictionary<BaseState, IList<AlsarenWindow>> subPanels = new Dictionary<BaseState, IList<AlsarenWindow>>();
            // Only the Live key is filled, with ECGPanelNormal alone, so the map the common panel
            // receives has exactly one entry.
            subPanels[ModePanelStates.Live] = new List<AlsarenWindow> { new ECGPanelNormal() };// ModePanelStates.Freezed为空，不創建FreezedBar
            this.modeCommonPanel.InitializeSubPanels(subPanels, ModePanelStates.Live);
        }
    }
}
