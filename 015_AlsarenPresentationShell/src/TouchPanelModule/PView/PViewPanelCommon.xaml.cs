/*
 * Hosts the P view touch panel by giving its common panel one PViewPanelNormal sub-panel for the
 * Live state and starting it in that state.
 */
using System.Collections.Generic;
using Alsaren.Models.Base;
using System.Windows.Controls;
using Alsaren.Modules.TouchPanelModule.CommonPanel;

namespace Alsaren.Presentation.Shell.TouchPanelModule.PView
{
    /// <summary>
    /// PViewPanelCommon.xaml 的交互逻辑
    /// </summary>
    public partial class PViewPanelCommon : UserControl
    {
        #region Construction

        public PViewPanelCommon()
        {
            InitializeComponent();

            Dictionary<BaseState, IList<Controls.Commons.AlsarenWindow>> normal = new Dictionary<BaseState, IList<Controls.Commons.AlsarenWindow>>
            {
                {
                    ModePanelStates.Live, 
                    new List<Controls.Commons.AlsarenWindow>
                    {
                        new PViewPanelNormal(), 
                    }
                }
            };
            // This call uses modeCommonPanel, which is created by InitializeComponent, so it must
            // come after that call.
            this.modeCommonPanel.InitializeSubPanels(normal, ModePanelStates.Live);
        }

        #endregion
    }
}
