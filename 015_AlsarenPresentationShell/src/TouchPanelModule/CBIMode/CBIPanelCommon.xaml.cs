/*
 * Builds the CBI mode panel by giving its modeCommonPanel one list of sub-panels per state. The
 * Live state gets the normal panel followed by the advanced panel, Freezed gets the freezed panel,
 * and Live is the state shown first.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.DataVisualization.Charting;
using System.Windows.Media.Animation;
using Alsaren.Modules.CBI.View;
using Alsaren.Modules.TouchPanelModule.CommonPanel;
using Alsaren.Presentation.Controls.Commons;

namespace Alsaren.Presentation.Shell.TouchPanelModule.CBIMode
{
    /// <summary>
    /// CBIPanelCommon.xaml 的交互逻辑
    /// </summary>
    public partial class CBIPanelCommon : UserControl
    {
        public CBIPanelCommon()
        {
            InitializeComponent();
            // Each sub-panel is constructed once here, together with this control.
            this.modeCommonPanel.InitializeSubPanels(
                new Dictionary<Models.Base.BaseState, IList<AlsarenWindow>>()
                {
                    {ModePanelStates.Live,new List<AlsarenWindow>{new CBIPanelNormal(),new CBIPanelAdvanced()}},
                    ////设置Live模式默认显示的子界面
                    {ModePanelStates.Freezed,new List<AlsarenWindow>{new CBIPanelFreezed()}}////设置Freeze模式默认显示的子界面
                }
                , ModePanelStates.Live);////设置或修改模块父业务界面默认显示的状态
        }
    }
}
