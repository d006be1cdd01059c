/*
 * Builds the EIMode touch-panel host, grouping new normal and advanced panels under Live and a
 * freezed panel under Freezed, then handing the map to modeCommonPanel with Live as the initial
 * state.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using Alsaren.Modules.TouchPanelModule.CommonPanel;
using Alsaren.Presentation.Controls.Commons;

namespace Alsaren.Presentation.Shell.TouchPanelModule.EIMode
{
    /// <summary>
    /// Interaction logic for EIPanelCommon.xaml
    /// </summary>
    public partial class EIPanelCommon : UserControl
    {
        public EIPanelCommon()
        {
            InitializeComponent();
            var subPanels = new Dictionary<Alsaren.Models.Base.BaseState, IList<AlsarenWindow>>();
            subPanels[ModePanelStates.Live] = new List<AlsarenWindow>() { new EIPanelNormal(), new EIPanelAdvanced() };
            subPanels[ModePanelStates.Freezed] = new List<AlsarenWindow>() { new EIPanelFreezed() };
            // modeCommonPanel is assigned by InitializeComponent, so this must follow it.
            modeCommonPanel.InitializeSubPanels(subPanels, ModePanelStates.Live);
        }
    }
}
