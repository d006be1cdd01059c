/*
 * Builds the PWCW panel's layout, which maps each panel state to its list of sub-panels, and hands
 * it to the modeCommonPanel element declared in the XAML.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Alsaren.Models.Base;
using Alsaren.Modules.TouchPanelModule.CommonPanel;


namespace Alsaren.Presentation.Shell.TouchPanelModule.PWCWMode
{
    /// <summary>
    /// Interaction logic for PWCWPanelCommon.xaml
    /// </summary>
    public partial class PWCWPanelCommon 
    {
        public PWCWPanelCommon()
        {
            InitializeComponent();
            var layoutDictionary = new Dictionary<BaseState, IList<Controls.Commons.AlsarenWindow>>();
            // Live offers two sub-panels, the normal view and then the advanced view, in that
            // order.
            layoutDictionary[ModePanelStates.Live] = new List<Controls.Commons.AlsarenWindow>()
                                                    {
                                                        new PWCWPanelNormal (),
                                                        new PWCWPanelAdvanced()
                                                    };
            // Freezed has one sub-panel, and each state's list holds its own instances.
            layoutDictionary[ModePanelStates.Freezed] = new List<Controls.Commons.AlsarenWindow>()
                                                       {
                                                           new PWCWPanelFreezed (),
                                                       };

            // This must follow InitializeComponent, which assigns the modeCommonPanel field from
            // the XAML; Live is named as the starting state.
            modeCommonPanel.InitializeSubPanels(layoutDictionary, ModePanelStates.Live);
        }


    }
}
