/*
 * Tab generator for DICOM view models, both the standard and the SimpleUI one. For these it builds
 * a tab whose content is a ReplayCommonPanel wrapping a new DicomReplayPanel, with the panel as
 * DataContext. Any other panel goes to the base TabGenerator.
 */
using Alsaren.Modules.Dicom.View.ViewModels;
using Alsaren.Modules.SimpleUIModule.View.V2;
using Alsaren.Modules.TouchPanelModule;
using Alsaren.Presentation.Controls.Primitives;
using Alsaren.Presentation.Shell.TouchPanelModule;

namespace Alsaren.Presentation.Shell.Storages.Dicom
{
    public class DicomTabGenerator : TabGenerator
    {
        public override AlsarenTabItem GenerateTab(IPanel panel)
        {
            if (panel is SimpleUIDicomViewModel || panel is DicomViewModel)
            {
                // Each call builds new panel instances; none are shared between tabs.
                var subPanel = new DicomReplayPanel();
                AlsarenTabItem tabItem = new AlsarenTabItem
                                       {
                                           IgnoreFalse = false,
                                           Content = new ReplayCommonPanel(subPanel),
                                           DataContext = panel
                                       };
                return tabItem;
            }
            return base.GenerateTab(panel);
        }
    }
}
