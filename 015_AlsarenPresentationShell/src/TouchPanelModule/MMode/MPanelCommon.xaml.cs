/*
 * Hosts the M mode touch panel by giving its common panel a single sub-panel, MPanelNormal, for
 * the Live state and starting it in that state.
 */
using System.Collections.Generic;
using Alsaren.Models.Base;
using System.Windows.Controls;
using Alsaren.Modules.TouchPanelModule.CommonPanel;

namespace Alsaren.Presentation.Shell.TouchPanelModule.MMode
{
    /// <summary>
    /// MPanelCommon.xaml 的交互逻辑
    /// </summary>
    public partial class MPanelCommon : UserControl
    {
        #region Construction

        /// <summary>
        /// Constructs a <see cref="MPanelCommon"/>
        /// </summary>
        public MPanelCommon()
        {
            InitializeComponent();

            // Maps each panel state to the sub-panels shown in it; here only Live is given, with
            // one normal panel.
            Dictionary<BaseState, IList<Controls.Commons.AlsarenWindow>> freeze = new Dictionary<BaseState, IList<Controls.Commons.AlsarenWindow>>
            {
                {
                    ModePanelStates.Live, 
                    new List<Controls.Commons.AlsarenWindow>
                    {
                        new MPanelNormal(), 
                    }
                }
            };
            // This comes after InitializeComponent because modeCommonPanel exists only once the
            // XAML is loaded.
            this.modeCommonPanel.InitializeSubPanels(freeze, ModePanelStates.Live);
        }

        #endregion
    }
}
