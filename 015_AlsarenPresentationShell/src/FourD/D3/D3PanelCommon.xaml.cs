/*
 * Builds the map from state to panel list for the 3D mode area and hands it to modeCommonPanel,
 * with Pre3D as the starting state. Most states get one freshly created panel. Pre3D, Render3D and
 * Render34DLoaded share the same D3Panel and D3AdvancePanel instances, and the optional touch
 * panel is a single instance placed in both render lists.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Enums;
using Alsaren.Models.Base;
using Alsaren.Models.FourDMode;
using Alsaren.Presentation.Controls.Commons;
using Alsaren.Presentation.Shell.FourD.CommonPanel;

namespace Alsaren.Presentation.Shell.FourD.D3
{
    public partial class D3PanelCommon
    {
        public D3PanelCommon()
        {
            this.InitializeComponent();
            var statedPanels = new Dictionary<BaseState, IList<AlsarenWindow>>();

            D3Panel commonPanel = new D3Panel();
            D3AdvancePanel commonPanel2 = new D3AdvancePanel();
            
            statedPanels[ThreeDModeStates.Pre3D] = new List<AlsarenWindow>() { commonPanel ,commonPanel2 };

            statedPanels[ThreeDModeStates.InProgress3D] = new List<AlsarenWindow>() { new D3InProgressPanel() };
            // Render3D and Render34DLoaded get separate lists that hold the same two panels, so a
            // panel added to one list does not appear in the other.
            List<AlsarenWindow> panel3DRender = new List<AlsarenWindow>() { commonPanel, commonPanel2 };
            List<AlsarenWindow> panel3DReplay = new List<AlsarenWindow>() { commonPanel, commonPanel2 };

            //下面位置层叠
            if (ResourceManager.GetValue("Product-OptionalFeatures", "Smart touch panel 3D/4D operation", 0) == 1)
            {
                // Appended after the two shared panels, and only when the product option is
                // exactly 1; the default of 0 leaves it out.
                var touchpanel = new TouchRotatePanel();
                panel3DRender.Add(touchpanel);
                panel3DReplay.Add(touchpanel);
            }

            statedPanels[ThreeDModeStates.Render3D] = panel3DRender;

            statedPanels[ThreeDModeStates.Multicut3D] = new List<AlsarenWindow>() { new D4MCut.D4MCutPanel() };

            statedPanels[ThreeDModeStates.FreeView] = new List<AlsarenWindow>() { new D3FreeViewPanel() };
            statedPanels[ThreeDModeStates.MagicCut] = new List<AlsarenWindow>() { new D3MagicCutPanel() };
            statedPanels[ThreeDModeStates.Srv3D] = new List<AlsarenWindow>() { new D3SrvPanel() };
            statedPanels[ThreeDModeStates.Vocal] = new List<AlsarenWindow>() { new D3VocalPanel() };

            statedPanels[FourDModeStates.Render34DLoaded] = panel3DReplay;
            statedPanels[FourDModeStates.Pre34DLoaded] = new List<AlsarenWindow> { new Alsaren.Presentation.Shell.FourD.Replay.ReplayPanel() };
            // Runs last, once every state has its list; modeCommonPanel can be used here because
            // InitializeComponent has already run.
            modeCommonPanel.InitializeSubPanels(statedPanels, ThreeDModeStates.Pre3D);
        }
    }
}
