/*
 * Builds the sub-panels shown by the inner modeCommonPanel for each panel state and starts that
 * panel in the Live state.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using Alsaren.Models.Base;
using Alsaren.Modules.TouchPanelModule.CommonPanel;
using Alsaren.Presentation.Controls.Commons;

namespace Alsaren.Presentation.Shell.TouchPanelModule.Simple.CBIMode
{
    /// <summary>
    /// Interaction logic for CBIPanelCommon.xaml
    /// </summary>
    public partial class CBIPanelCommon : UserControl
    {
        public CBIPanelCommon()
        {
            InitializeComponent();
            // Each instance of this control creates its own sub-panel windows; none are shared
            // between instances.
            var dict = new Dictionary<BaseState, IList<AlsarenWindow>>();
            // Live gets the normal and advanced panels, in that list order.
            dict[ModePanelStates.Live] = new List<AlsarenWindow>()
            {
                new CBIPanelNormal(),
                new CBIPanelAdvanced()
            };
            // Freezed gets the freezed and freezed-advanced panels.
            dict[ModePanelStates.Freezed] = new List<AlsarenWindow>()
            {
                new CBIPanelFreezed(), new CBIPanelFreezedAdvanced()
            };
            // Runs only after InitializeComponent, because modeCommonPanel is created from the
            // XAML.
            modeCommonPanel.InitializeSubPanels(dict, ModePanelStates.Live);
        }
    }
}
