/*
 * Maps mode states to the sub-panels of the D4MCut view and passes the table to modeCommonPanel,
 * declared in the XAML, with Pre4D named in that call. A single D4MCutPanel instance serves five
 * states, including Multicut4D. Pre34DLoaded shows its own D3Panel.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Markup;
using Alsaren.Models.Base;
using Alsaren.Models.FourDMode;
using Alsaren.Presentation.Controls.Commons;
using Alsaren.Presentation.Shell.FourD.CommonPanel;
using Alsaren.Presentation.Shell.FourD.D3;

namespace Alsaren.Presentation.Shell.FourD.D4MCut
{
    /// <summary>
    /// D4MCutPanelCommon.xaml 的交互逻辑
    /// </summary>
    public partial class D4MCutPanelCommon : UserControl
    {
        public D4MCutPanelCommon()

        {

            InitializeComponent();

            var dic = new Dictionary<BaseState, IList<AlsarenWindow>>();
            var d4MCutPanel = new D4MCutPanel();
            // The lists are distinct objects but share one panel, so a change to that panel in one
            // state carries over to the others.
            dic[FourDModeStates.Pre4D] = new List<AlsarenWindow> { d4MCutPanel };
            dic[FourDModeStates.Live4D] = new List<AlsarenWindow> { d4MCutPanel };
            dic[FourDModeStates.Render4D] = new List<AlsarenWindow> { d4MCutPanel };
            dic[FourDModeStates.Multicut4D] = new List<AlsarenWindow> { d4MCutPanel };
            dic[FourDModeStates.Render34DLoaded] = new List<AlsarenWindow> { d4MCutPanel };
            dic[FourDModeStates.Pre34DLoaded] = new List<AlsarenWindow> { new D3Panel() };
            modeCommonPanel.InitializeSubPanels(dic, FourDModeStates.Pre4D);
        }

    }
}
