/*
 * Builds the BMode touch-panel host by grouping new sub-panels by panel state and passing that map
 * to modeCommonPanel, with Live given as the initial state; the Freezed group holds only
 * BPanelFreezed.
 */
using System.Collections.Generic;
using System.Windows.Controls;

using Alsaren.Infrastructure;
using Alsaren.Models.Base;
using Alsaren.Presentation.Controls.Commons;
using Alsaren.Modules.TouchPanelModule.CommonPanel;

namespace Alsaren.Presentation.Shell.TouchPanelModule.BMode
{
    /// <summary>
    /// Interaction logic for BPanelCommon.xaml
    /// </summary>
    public partial class BPanelCommon : UserControl
    {
        public BPanelCommon()
        {
            InitializeComponent();
            var subPanels = new Dictionary<BaseState, IList<AlsarenWindow>>();
            var livePanelList = new List<AlsarenWindow>() { new BPanelNormal(), new BPanelAdvanced() };

            // STCPanel joins the Live list, after the normal and advanced panels, only when this
            // option reads 1, with 0 given as the default.
            if (ResourceManager.GetValue<int>("Product-OptionalFeatures", "Scanline Gain Compensation", 0) == 1)
            {
                livePanelList.Add(new STCPanel());
            }
            subPanels[ModePanelStates.Live] = livePanelList;
            subPanels[ModePanelStates.Freezed] = new List<AlsarenWindow>() { new BPanelFreezed() };
            modeCommonPanel.InitializeSubPanels(subPanels, ModePanelStates.Live);
        }
    }
}
