/*
 * Zoom touch-panel view that gives its mode common panel one ZoomPanelNormal for the Freezed state
 * and a separate ZoomPanelNormal for the Live state. It passes Live as the starting state when
 * initializing the sub-panels.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using Alsaren.Modules.RenderModule.View.Containers;
using Alsaren.Modules.TouchPanelModule.CommonPanel;
using Alsaren.Presentation.Controls.Commons;
using Alsaren.Modules.RenderModule.View.Containers.TouchPanel;
using Alsaren.Models.Base;

namespace Alsaren.Presentation.Shell.TouchPanelModule.Zoom {
    public partial class ZoomPanelCommon : UserControl {
        public ZoomPanelCommon() {
            InitializeComponent();
            var dictionary = new Dictionary<BaseState, IList<AlsarenWindow>>();
            dictionary[ModePanelStates.Freezed] = new List<AlsarenWindow> {
                new ZoomPanelNormal()
            };

            dictionary[ModePanelStates.Live] = new List<AlsarenWindow> {
                new ZoomPanelNormal()
            };

            modeCommonPanel.InitializeSubPanels(dictionary, ModePanelStates.Live);
        }
    }
}
