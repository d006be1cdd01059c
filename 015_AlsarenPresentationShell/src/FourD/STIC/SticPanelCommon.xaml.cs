/*
 * Builds the STIC view's panel table, which maps 3D, 4D and STIC mode states to their sub-panels,
 * and passes it to modeCommonPanel, declared in the XAML, with PreStic named in that call. Most
 * states share one SticPanel and one D3AdvancePanel. A touch rotation panel joins the render and
 * rotate lists when a product setting enables it.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Markup;
using Alsaren.Infrastructure;
using Alsaren.Models.Base;
using Alsaren.Models.FourDMode;
using Alsaren.Presentation.Controls.Commons;
using Alsaren.Presentation.Shell.FourD.CommonPanel;
using Alsaren.Presentation.Shell.FourD.D3;
using Alsaren.Presentation.Shell.FourD.Replay;

namespace Alsaren.Presentation.Shell.FourD.STIC
{
    /// <summary>
    /// SticPanelCommon.xaml 的交互逻辑
    /// </summary>
    public partial class SticPanelCommon : UserControl
    {
        public SticPanelCommon()
        {
            InitializeComponent();
         
            var dic = new Dictionary<BaseState, IList<AlsarenWindow>>();
           var sticPanel=new SticPanel();
            var d3AdvancePanel=new D3AdvancePanel();
            // renderPanels and rotatePanels start with the same two panels but are separate lists,
            // so the one touch panel instance is added to each of them.
            var renderPanels = new List<AlsarenWindow> { sticPanel, d3AdvancePanel };
            var rotatePanels = new List<AlsarenWindow>
            {
                sticPanel,
                d3AdvancePanel
            };
            // Only a setting value of exactly 1 enables the touch panel; 0 is passed as the third
            // argument.
            var isSmartPanel = Alsaren.Infrastructure.ResourceManager.GetValue<int>(@"Product-OptionalFeatures", "Smart touch panel 3D/4D operation", 0) == 1;
            if (isSmartPanel)
            {
                var touchRotatePanel = new TouchRotatePanel();
                renderPanels.Add(touchRotatePanel);
                rotatePanels.Add(touchRotatePanel);
            }
            // Pre3D and Multicut3D get fresh lists without the touch panel, even when the touch
            // panel is enabled.
            dic[ThreeDModeStates.Pre3D] = new List<AlsarenWindow> { sticPanel, d3AdvancePanel };
            dic[ThreeDModeStates.InProgress3D] = new List<AlsarenWindow> { new D3InProgressPanel() };
            dic[ThreeDModeStates.Multicut3D] = new List<AlsarenWindow> { sticPanel,d3AdvancePanel };
            // Here Pre34DLoaded shows a ReplayPanel, not the D3Panel that the 4D views use for
            // that state.
            dic[FourDModeStates.Pre34DLoaded] = new List<AlsarenWindow> { new ReplayPanel() };
            // Render3D and MprStic share one list object, so both states show the same panels,
            // including any touch panel.
            dic[ThreeDModeStates.Render3D] = renderPanels;
            dic[SticModeStates.MprStic] = renderPanels;
            dic[FourDModeStates.Render34DLoaded] = rotatePanels;

            modeCommonPanel.InitializeSubPanels(dic, SticModeStates.PreStic);
        }
    }
}
