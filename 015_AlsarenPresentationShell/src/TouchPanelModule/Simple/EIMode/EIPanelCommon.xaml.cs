/*
 * Builds the EI mode touch panel. It creates four EI sub-panels and groups them by panel state:
 * Normal and Advanced under Live, Freezed and FreezedAdvanced under Freezed. It then hands the map
 * to the modeCommonPanel declared in XAML, which starts in the Live state.
 */
#region Using

using System.Collections.Generic;

using System.Windows.Controls;


using Alsaren.Modules.TouchPanelModule.CommonPanel;
using Alsaren.Modules.TouchPanelModule.EI;
using ResourceManager = Alsaren.Infrastructure.ResourceManager;

using Alsaren.Presentation.Controls.Commons;

#endregion

namespace Alsaren.Presentation.Shell.TouchPanelModule.Simple.EIMode
{
    public partial class EIPanelCommon : UserControl
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="EIPanelCommon"/> class.
        /// </summary>
        public EIPanelCommon()
        {
            // This must come first, because it assigns the XAML-named modeCommonPanel field that
            // the last line uses; without it that field would be null.
            this.InitializeComponent();

            Dictionary<Models.Base.BaseState, IList<AlsarenWindow>> subPanelDictionary =
                new Dictionary<Models.Base.BaseState, IList<AlsarenWindow>>();

            // Indexer assignment means a repeated state key would replace the earlier list instead
            // of throwing.
            subPanelDictionary[ModePanelStates.Live] =
                new List<AlsarenWindow>()
                {
                new EIPanelNormal(),
                new EIPanelAdvanced(),
                    };

            subPanelDictionary[ModePanelStates.Freezed] =
              new List<AlsarenWindow>()
                {
                    new EIPanelFreezed(),
                    new EIPanelFreezedAdvanced()
                };

            // Live is passed as the starting state, and it has a registered list.
            this.modeCommonPanel.InitializeSubPanels(subPanelDictionary, ModePanelStates.Live);
        }
        #endregion
    }
}
