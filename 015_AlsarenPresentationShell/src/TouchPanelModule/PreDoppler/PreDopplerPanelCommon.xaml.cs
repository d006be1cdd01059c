/*
 * Hosts the pre-doppler touch panel by giving its common panel a single PreDopplerPanelNormal
 * sub-panel for the Live state and starting the panel in that state.
 */
using System.Collections.Generic;
using Alsaren.Models.Base;
using System.Windows.Controls;
using Alsaren.Modules.TouchPanelModule.CommonPanel;

namespace Alsaren.Presentation.Shell.TouchPanelModule.PreDoppler
{
    /// <summary>
    /// PreDopplerPanelCommon.xaml 的交互逻辑
    /// </summary>
    public partial class PreDopplerPanelCommon : UserControl
    {
        #region Construction

        /// <summary>
        /// Constructs a <see cref="PreDopplerPanelCommon"/>
        /// </summary>
        public PreDopplerPanelCommon()
        {
            InitializeComponent();

            // Only the Live key is given, so this table supplies sub-panels for that one state and
            // no other.
            Dictionary<BaseState, IList<Controls.Commons.AlsarenWindow>> freeze = new Dictionary<BaseState, IList<Controls.Commons.AlsarenWindow>>
            {
                {
                    ModePanelStates.Live, 
                    new List<Controls.Commons.AlsarenWindow>
                    {
                        new PreDopplerPanelNormal(), 
                    }
                }
            };
            // This runs after InitializeComponent, which creates modeCommonPanel from the XAML.
            this.modeCommonPanel.InitializeSubPanels(freeze, ModePanelStates.Live);
        }

        #endregion
    }
}
