/*
 * Builds the RF export panel's layout, giving both the Freezed and the Live state a single normal
 * sub-panel, and passes it to modeCommonPanel with Live as the starting state.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Alsaren.Models.Base;
using Alsaren.Modules.TouchPanelModule.CommonPanel;


namespace Alsaren.Presentation.Shell.TouchPanelModule.RfExport
{
    /// <summary>
    /// Interaction logic for RfExportPanelCommon.xaml
    /// </summary>
    public partial class RfExportPanelCommon
    {
        public RfExportPanelCommon()
        {
            InitializeComponent();
            var layoutDictionary = new Dictionary<BaseState, IList<Controls.Commons.AlsarenWindow>>();
            // Each state gets a separate RfExportPanelNormal instance rather than sharing one, so
            // no window object is listed under two states.
            layoutDictionary[ModePanelStates.Freezed] = new List<Controls.Commons.AlsarenWindow>()
                                                       {
                                                           new RfExportPanelNormal (),
                                                       };

            layoutDictionary[ModePanelStates.Live] = new List<Controls.Commons.AlsarenWindow>()
                                                    {
                                                        new RfExportPanelNormal (),
                                                    };

            // This must follow InitializeComponent, which assigns the modeCommonPanel field.
            modeCommonPanel.InitializeSubPanels(layoutDictionary, ModePanelStates.Live);
        }

    }
}
