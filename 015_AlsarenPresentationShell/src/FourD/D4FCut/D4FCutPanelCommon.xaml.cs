/*
 * Maps each supported mode state to the sub-panels of the D4FCut view and passes the table to
 * modeCommonPanel, declared in the XAML, with Pre4D named in that call. Pre4D, Live4D, Render4D
 * and Render34DLoaded all use one D4FCutPanel instance. Pre34DLoaded shows a separate D3Panel.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Markup;
using Alsaren.Models.Base;
using Alsaren.Models.FourDMode;
using Alsaren.Presentation.Controls.Commons;
using Alsaren.Presentation.Shell.FourD.CommonPanel;
using Alsaren.Presentation.Shell.FourD.D3;

namespace Alsaren.Presentation.Shell.FourD.D4FCut
{
    /// <summary>
    /// D4FCutPanelCommon.xaml 的交互逻辑
    /// </summary>
    public partial class D4FCutPanelCommon : UserControl
    {
        public D4FCutPanelCommon()

        {

            InitializeComponent();

            var dic = new Dictionary<BaseState, IList<AlsarenWindow>>();
            var d4FCutPanel = new D4FCutPanel();
            // Each state gets its own list, but all four lists hold the same panel object, so
            // changes made to that panel are seen in each of these states.
            dic[FourDModeStates.Pre4D] = new List<AlsarenWindow> { d4FCutPanel };
            dic[FourDModeStates.Live4D] = new List<AlsarenWindow> { d4FCutPanel };
            dic[FourDModeStates.Render4D] = new List<AlsarenWindow> { d4FCutPanel };
            dic[FourDModeStates.Render34DLoaded] = new List<AlsarenWindow> { d4FCutPanel };
            dic[FourDModeStates.Pre34DLoaded] = new List<AlsarenWindow> { new D3Panel() };
            modeCommonPanel.InitializeSubPanels(dic, FourDModeStates.Pre4D);
        }

    }
}
