/*
 * Builds the B mode touch panel by grouping its sub-panels by state: three or four for Live and
 * two for Freezed. The map goes to the modeCommonPanel declared in XAML, so InitializeComponent
 * has to run first or that field would still be null.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Alsaren.Presentation.Controls.Commons;
using Alsaren.Modules.TouchPanelModule;
using System.Windows.Threading;
using Alsaren.Presentation.Shell.TouchPanelModule.CommonPanel;
using Alsaren.Modules.TouchPanelModule.CommonPanel;
using Alsaren.Infrastructure;
using Alsaren.Models.Base;
using Alsaren.Presentation.Shell.TouchPanelModule.BMode;

namespace Alsaren.Presentation.Shell.TouchPanelModule.Simple.BMode
{
    /// <summary>
    /// Interaction logic for BPanelCommon.xaml
    /// </summary>
    public partial class BPanelCommon : UserControl
    {
        public BPanelCommon()
        {
            InitializeComponent();
            // Keys are ModePanelStates values, and each list holds new panel instances made for
            // this control alone.
            Dictionary<BaseState, IList<AlsarenWindow>> subPanels = new Dictionary<BaseState, IList<AlsarenWindow>>();
            var keyDataList = new List<AlsarenWindow> { new BPanelNormal(), new BPanelAdvanced() };
            keyDataList.Add(new BPanelAdvanced2());
            //根據是否支持Scanline Gain Compensation功能添加相關按鈕
            if (ResourceManager.GetValue<int>("Product-OptionalFeatures", @"Scanline Gain Compensation", 0) == 1)
            {
                keyDataList.Add(new STCPanel());
            }
            subPanels[ModePanelStates.Live] = keyDataList;
            // Unlike ECGPanelCommon and MPanelCommon, this control also fills a Freezed list, with
            // BPanelFreezed first and BPanelFreezedAdvanced second.
            subPanels[ModePanelStates.Freezed] = new List<AlsarenWindow> { new BPanelFreezed(), new BPanelFreezedAdvanced() };
            this.modeCommonPanel.InitializeSubPanels(subPanels, ModePanelStates.Live);
        }
    }
}
