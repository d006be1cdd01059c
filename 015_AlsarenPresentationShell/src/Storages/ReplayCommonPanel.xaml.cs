/*
 * Wraps one replay sub-panel in the shared mode panel. The sub-panel is registered as the only
 * page, under the Freezed state, and Freezed is also passed as the starting state.
 */
using System.Collections.Generic;
using System.Windows.Controls;

using Alsaren.Modules.TouchPanelModule.CommonPanel;
using Alsaren.Presentation.Controls.Commons;

namespace Alsaren.Presentation.Shell.Storages
{
    public partial class ReplayCommonPanel
    {
        private readonly ModeSubPanel _subPanel;

        public ReplayCommonPanel(ModeSubPanel subPanel)
        {
            _subPanel = subPanel;
            InitializeComponent();

            var pagesCollection = new Dictionary<Models.Base.BaseState, IList<AlsarenWindow>>
                                  {
                                      {ModePanelStates.Freezed, new List<AlsarenWindow> {_subPanel}}
                                  };
            // Runs after InitializeComponent, which creates the modeCommonPanel element used here.
            modeCommonPanel.InitializeSubPanels(pagesCollection, ModePanelStates.Freezed);
        }
    }
}
