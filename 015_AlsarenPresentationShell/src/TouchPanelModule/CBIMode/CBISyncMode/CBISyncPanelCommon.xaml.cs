/*
 * Builds the CBI sync mode panel. It chooses the Live sub-panels from the Layout setting and
 * registers a single freezed panel for the Freezed state, with Live shown first.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.DataVisualization.Charting;
using System.Windows.Media.Animation;
using Alsaren.Modules.CBI.View;
using Alsaren.Modules.TouchPanelModule.CommonPanel;
using Alsaren.Presentation.Controls.Commons;

namespace Alsaren.Presentation.Shell.TouchPanelModule.CBIMode.CBISyncMode
{
    /// <summary>
    /// CBISyncPanelCommon.xaml 的交互逻辑
    /// </summary>
    public partial class CBISyncPanelCommon : UserControl
    {
        public CBISyncPanelCommon()
        {
            InitializeComponent();
            var normalWindows = new List<AlsarenWindow>();
            // The string comparison is exact and case-sensitive. "Portable" makes the Live list
            // the normal panel followed by the portable advanced panel. Any other value, including
            // the "LayoutA" passed in the call, gives only the standard advanced panel, with no
            // normal panel.
            if (Alsaren.Infrastructure.ResourceManager.AppSettings("Layouts_Themes", "Layout", "LayoutA") == "Portable")
            {
                normalWindows.Insert(0, new CBISyncPanelNormal());
                normalWindows.Add(new CBISyncPanelAdvancedPortable());
            }
            else
            {
                normalWindows.Add(new CBISyncPanelAdvanced());
            }
            this.modeCommonPanel.InitializeSubPanels(
                new Dictionary<Models.Base.BaseState, IList<AlsarenWindow>>()
                {
                    {ModePanelStates.Live,normalWindows},
                    ////设置Live模式默认显示的子界面
                    {ModePanelStates.Freezed,new List<AlsarenWindow>{new CBISyncPanelFreezed()}}////设置Freeze模式默认显示的子界面
                }
                , ModePanelStates.Live);////设置或修改模块父业务界面默认显示的状态
        }
    }
}
