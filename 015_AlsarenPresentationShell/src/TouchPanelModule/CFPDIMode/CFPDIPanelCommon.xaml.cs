/*
 * Builds the CFPDIMode touch-panel host: Live gets new normal and advanced panels, Freezed gets a
 * freezed panel, and modeCommonPanel receives the map.
 */
using System.Collections.Generic;
using System.Windows.Controls;

using Alsaren.Models.Base;
using Alsaren.Presentation.Controls.Commons;
using Alsaren.Modules.TouchPanelModule.CommonPanel;

namespace Alsaren.Presentation.Shell.TouchPanelModule.CFPDIMode
{
    /// <summary>
    /// Interaction logic for CFPDIPanelCommon.xaml
    /// </summary>
    public partial class CFPDIPanelCommon : UserControl
    {
        public CFPDIPanelCommon()
        {
            InitializeComponent();
            var subPanels = new Dictionary<BaseState, IList<AlsarenWindow>>();
            subPanels[ModePanelStates.Live] = new List<AlsarenWindow>() { new CFPDIPanelNormal(), new CFPDIPanelAdvanced() };
            subPanels[ModePanelStates.Freezed] = new List<AlsarenWindow>() { new CFPDIPanelFreezed() };
            // modeCommonPanel is a named XAML element assigned by InitializeComponent, so this
            // call must come after it, with Live passed as the initial state.
            modeCommonPanel.InitializeSubPanels(subPanels, ModePanelStates.Live);
        }
    }
}
