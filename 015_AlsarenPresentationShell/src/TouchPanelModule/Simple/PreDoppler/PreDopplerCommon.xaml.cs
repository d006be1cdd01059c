/*
 * Builds the PreDoppler touch panel with one Normal sub-panel under Live. It then starts the
 * XAML-declared modeCommonPanel in that state; no Freezed list is registered.
 */
#region Using

using System.Collections.Generic;

using System.Windows.Controls;


using Alsaren.Modules.TouchPanelModule.CommonPanel;

using ResourceManager = Alsaren.Infrastructure.ResourceManager;

using Alsaren.Presentation.Controls.Commons;
using Alsaren.Infrastructure.Enums;

#endregion

namespace Alsaren.Presentation.Shell.TouchPanelModule.Simple.PreDoppler
{
    public partial class PreDopplerCommon : UserControl
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="PreDopplerCommon"/> class.
        /// </summary>
        public PreDopplerCommon()
        {
            // This must precede the last call, which relies on the modeCommonPanel field that
            // InitializeComponent assigns.
            this.InitializeComponent();

            Dictionary<Models.Base.BaseState, IList<AlsarenWindow>> subPanelDictionary =
                new Dictionary<Models.Base.BaseState, IList<AlsarenWindow>>();

            // A single-entry list is the whole Live set for this panel.
            subPanelDictionary[ModePanelStates.Live] =
                new List<AlsarenWindow>() { new PreDopplerPanelNormal() };

            this.modeCommonPanel.InitializeSubPanels(subPanelDictionary, ModePanelStates.Live);
        }

        #endregion
    }
}
