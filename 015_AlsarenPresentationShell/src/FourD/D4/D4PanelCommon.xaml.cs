/*
 * Builds the 4D view's panel table, which maps each 4D mode state to the sub-panels shown in it,
 * and hands it to modeCommonPanel, declared in the XAML. Several states share the same panel
 * objects. An optional touch rotation panel is appended when a product setting enables it.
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

namespace Alsaren.Presentation.Shell.FourD.D4
{
    /// <summary>
    /// D4PanelCommon.xaml 的交互逻辑
    /// </summary>
    public partial class D4PanelCommon : UserControl
    {
        public D4PanelCommon()
        {
            InitializeComponent();

            var dic = new Dictionary<BaseState, IList<AlsarenWindow>>();
            var d4Panel4Pre4D = new D4Panel();
            var d4panel4Live4D = new D4Panel();
            var d3AdvancePanel = new D3AdvancePanel();
            var rotatePanels4Render = new List<AlsarenWindow> { d4panel4Live4D, d3AdvancePanel };
            var rotatePanels4Live = new List<AlsarenWindow> { d4Panel4Pre4D, d3AdvancePanel };
            // Reads the optional-feature setting as an int, passing 0 as the third argument; only
            // a value of exactly 1 adds the touch panel.
            var isSmartPanel = Alsaren.Infrastructure.ResourceManager.GetValue<int>(@"Product-OptionalFeatures", "Smart touch panel 3D/4D operation", 0) == 1;
            if (isSmartPanel)
            {
                var touchRotatePanel = new TouchRotatePanel();
                rotatePanels4Live.Add(touchRotatePanel);
                rotatePanels4Render.Add(touchRotatePanel);
            }
            dic[FourDModeStates.Pre4D] = new List<AlsarenWindow> { d4Panel4Pre4D, d3AdvancePanel };
            // ToArray copies the list as it stands now, so the touch panel must already be added
            // above. Live4D, Render4D and SRV each get their own array holding d4Panel4Pre4D,
            // d3AdvancePanel and, when enabled, the touch panel.
            dic[FourDModeStates.Live4D] = rotatePanels4Live.ToArray();
            dic[FourDModeStates.Render4D] = rotatePanels4Live.ToArray();
            dic[FourDModeStates.SRV] = rotatePanels4Live.ToArray();
            dic[FourDModeStates.Multicut4D] = new List<AlsarenWindow> { new D4MCut.D4MCutPanel() };
            // Render34DLoaded takes the list object itself, which holds the second D4Panel
            // instance, d4panel4Live4D, instead of d4Panel4Pre4D.
            dic[FourDModeStates.Render34DLoaded] = rotatePanels4Render;
            dic[FourDModeStates.Pre34DLoaded] = new List<AlsarenWindow> { new D3Panel() };
            modeCommonPanel.InitializeSubPanels(dic, FourDModeStates.Pre4D);
        }
    }
}
