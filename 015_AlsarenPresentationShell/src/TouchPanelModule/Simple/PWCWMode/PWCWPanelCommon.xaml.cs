/*
 * Builds the PWCW mode touch panel by grouping its sub-panels by state and passing them to the
 * XAML-declared modeCommonPanel, starting in Live. The Live list depends on a layout setting, so
 * it holds two or three sub-panels. Freezed always holds two.
 */
#region Using

using System.Collections.Generic;
using System.Windows.Controls;

using Alsaren.Infrastructure;
using Alsaren.Modules.TouchPanelModule.CommonPanel;
using ResourceManager = Alsaren.Infrastructure.ResourceManager;

using Alsaren.Presentation.Controls.Commons;

#endregion

namespace Alsaren.Presentation.Shell.TouchPanelModule.Simple.PWCWMode
{
    public partial class PWCWPanelCommon : UserControl
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="PWCWPanelCommon"/> class.
        /// </summary>
        public PWCWPanelCommon()
        {
            // This must come first, because it creates modeCommonPanel, which is used after the
            // conditional step.
            this.InitializeComponent();

            Dictionary<Models.Base.BaseState, IList<AlsarenWindow>> subPanelDictionary =
                new Dictionary<Models.Base.BaseState, IList<AlsarenWindow>>();

            subPanelDictionary[ModePanelStates.Live] =
                new List<AlsarenWindow>()
                {
                    new PWCWPanelNormal(),
                    new PWCWPanelAdvanced(), 
                };

            // String equality here is exact and case-sensitive. Any other result, for example
            // "LayoutA", leaves Live with just Normal and Advanced.
            if (ResourceManager.AppSettings("Layouts_Themes", "Layout", "LayoutA") == "Portable")
            {
                // It is appended last, so on the Portable layout Live holds Normal, Advanced and
                // Advanced2 in that order.
                subPanelDictionary[ModePanelStates.Live].Add(new PWCWPanelAdvanced2());
            }

            subPanelDictionary[ModePanelStates.Freezed] =
                new List<AlsarenWindow>()
                {
                    new PWCWPanelFreezed(),
                    new PWCWPanelFreezedAdvanced()
                };

            // This is called only after every list is filled, so the conditional third Live entry
            // is included.
            this.modeCommonPanel.InitializeSubPanels(subPanelDictionary, ModePanelStates.Live);
        }

        #endregion
    }
}
