/*
 * Builds the M mode touch panel with one Live list of two sub-panels and no Freezed entry. It then
 * hands that map to the modeCommonPanel declared in XAML, which is why this runs after
 * InitializeComponent.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Alsaren.Presentation.Controls.Commons;
using Alsaren.Modules.TouchPanelModule;
using Alsaren.Infrastructure;
using System.Windows.Threading;
using Alsaren.Models.Base;

using Alsaren.Presentation.Shell.TouchPanelModule.CommonPanel;
using Alsaren.Modules.TouchPanelModule.CommonPanel;

namespace Alsaren.Presentation.Shell.TouchPanelModule.Simple.MMode
{
    /// <summary>
    /// Interaction logic for MPanelCommon.xaml
    /// </summary>
    public partial class MPanelCommon : UserControl
    {
        public MPanelCommon()
        {
            InitializeComponent();
            Dictionary<BaseState, IList<AlsarenWindow>> subPanels = new Dictionary<BaseState, IList<AlsarenWindow>>();
            // No feature flag is read, unlike in BPanelCommon, so the Live list is always
            // MPanelNormal followed by MPanelAdvanced.
            subPanels[ModePanelStates.Live] = new List<AlsarenWindow> { new MPanelNormal(), new MPanelAdvanced() };
            this.modeCommonPanel.InitializeSubPanels(subPanels, ModePanelStates.Live);
        }
    }
}
