/*
 * Builds the ECG trace panel's layout, with one normal sub-panel for Live and one freeze sub-panel
 * for Freezed, and passes it to modeCommonPanel, which starts in Live.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Alsaren.Models.Base;
using Alsaren.Presentation.Controls.Commons;
using Alsaren.Modules.TouchPanelModule.CommonPanel;


namespace Alsaren.Presentation.Shell.TouchPanelModule.TraceMode
{
    /// <summary>
    /// Interaction logic for ECGPanelCommon.xaml
    /// </summary>
    public partial class ECGPanelCommon 
    {
        public ECGPanelCommon()
        {
            InitializeComponent();
            var layoutDictionary = new Dictionary<BaseState, IList<AlsarenWindow>>();
            // Unlike the PWCW layout, the Live group here holds only one sub-panel.
            layoutDictionary[ModePanelStates.Live] = new List<AlsarenWindow>()
                                                    {
                                                        new ECGPanelNormal (),
                                                    };
            layoutDictionary[ModePanelStates.Freezed] = new List<AlsarenWindow>()
                                                       {
                                                           new ECGPanelFreezed (),
                                                       };

            // This must follow InitializeComponent, which assigns the modeCommonPanel field from
            // the XAML.
            modeCommonPanel.InitializeSubPanels(layoutDictionary, ModePanelStates.Live);
        }

    }
}
