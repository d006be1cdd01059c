/*
 * Builds the PView touch panel with a single Normal sub-panel registered under Live only. It then
 * starts the XAML-declared modeCommonPanel in that state; no Freezed entry is ever added.
 */
#region Using

using System.Collections.Generic;

using System.Windows.Controls;

using Alsaren.Modules.TouchPanelModule.CommonPanel;

using Alsaren.Modules.MeasureModule;
using ResourceManager = Alsaren.Infrastructure.ResourceManager;

using Alsaren.Presentation.Controls.Commons;

#endregion

namespace Alsaren.Presentation.Shell.TouchPanelModule.Simple.PView
{
    public partial class PViewPanelCommon : UserControl
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="PViewPanelCommon"/> class.
        /// </summary>
        public PViewPanelCommon()
        {
            // This must run before the last line, which uses the modeCommonPanel field created
            // here.
            this.InitializeComponent();

            Dictionary<Models.Base.BaseState, IList<AlsarenWindow>> subPanelDictionary =
                new Dictionary<Models.Base.BaseState, IList<AlsarenWindow>>();

            subPanelDictionary[ModePanelStates.Live] =
                new List<AlsarenWindow>()
                {
                    new PViewPanelNormal(),
            };

            // Live is both the only key in the map and the starting state.
            this.modeCommonPanel.InitializeSubPanels(subPanelDictionary, ModePanelStates.Live);
        }

        #endregion
    }
}
