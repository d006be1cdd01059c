/*
 * Assigns sub-panels per panel state to the inner modeCommonPanel and starts in Live. The Live
 * list depends on the configured layout.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using Alsaren.Infrastructure;
using Alsaren.Models.Base;
using Alsaren.Modules.TouchPanelModule.CommonPanel;
using Alsaren.Presentation.Controls.Commons;

namespace Alsaren.Presentation.Shell.TouchPanelModule.Simple.CFPDIMode
{
    /// <summary>
    /// Interaction logic for CFPDIPanelCommon.xaml
    /// </summary>
    public partial class CFPDIPanelCommon : UserControl
    {
        public CFPDIPanelCommon()
        {
            InitializeComponent();
            var dict = new Dictionary<BaseState, IList<AlsarenWindow>>();
            dict[ModePanelStates.Live] = new List<AlsarenWindow>()
            {
                new CFPDIPanelNormal(),
                new CFPDIPanelAdvanced(),
            };
            // The string == comparison is exact and case-sensitive, so only "Portable" adds a
            // third Live panel. Any other value leaves Live with two panels.
            if (ResourceManager.AppSettings("Layouts_Themes", "Layout", "LayoutA") == "Portable")
            {
                dict[ModePanelStates.Live].Add(new CFPDIPanelAdvanced2());
            }
            // The Freezed list is the same whatever the layout.
            dict[ModePanelStates.Freezed] = new List<AlsarenWindow>()
            {
                new CFPDIPanelFreezed(), new CFPDIPanelFreezedAdvanced(),
            };

            // Needs modeCommonPanel from InitializeComponent, and the list must be complete first,
            // so it runs last.
            modeCommonPanel.InitializeSubPanels(dict, ModePanelStates.Live);
        }
    }
}
