/*
 * Builds the TherapyI panel by giving its modeCommonPanel one normal sub-panel for the Live state
 * and making Live the initial state.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Animation;
using Alsaren.Modules.TouchPanelModule.CommonPanel;
using Alsaren.Presentation.Controls.Commons;
using Alsaren.Presentation.Shell.TouchPanelModule.CBIMode.TherapyIMode;

namespace Alsaren.Presentation.Shell.TouchPanelModule.CBIMode
{
    /// <summary>
    /// TherapyIPanelCommon.xaml 的交互逻辑
    /// </summary>
    public partial class TherapyIPanelCommon : UserControl
    {
        public TherapyIPanelCommon()
        {
            InitializeComponent();
            // Unlike the CBI panels, no Freezed entry is registered here, so the dictionary holds
            // only the Live state with its one panel.
            this.modeCommonPanel.InitializeSubPanels(
                new Dictionary<Models.Base.BaseState, IList<AlsarenWindow>>()
                {
                    {ModePanelStates.Live,new List<AlsarenWindow>{new TherapyIPanelNormal()}}
                    ////设置Live模式默认显示的子界面
                   
                }
                , ModePanelStates.Live);////设置或修改模块父业务界面默认显示的状态
        }
    }
}
