/*
 * Tab generator for image view models, both the standard and the SimpleUI one. For these it builds
 * a tab whose content is a ReplayCommonPanel wrapping a new ImgReplayPanel, with the panel as
 * DataContext. Any other panel goes to the base TabGenerator.
 */
using Alsaren.Modules.Img.View.ViewModels;
using Alsaren.Modules.SimpleUIModule.View.V2;
using Alsaren.Modules.TouchPanelModule;
using Alsaren.Presentation.Controls.Primitives;
using Alsaren.Presentation.Shell.TouchPanelModule;

namespace Alsaren.Presentation.Shell.Storages.Img
{
    public class ImgTabGenerator : TabGenerator
    {
        public override AlsarenTabItem GenerateTab(IPanel panel)
        {
            if (panel is ImgViewModel || panel is SimpleUIImgViewModel)
            {
                // Each call builds new panel instances; none are shared between tabs, so every tab
                // gets its own sub-panel.
                var subPanel = new ImgReplayPanel();
                var commonPanel = new ReplayCommonPanel(subPanel);
                AlsarenTabItem tabItem = new AlsarenTabItem
                                       {
                                           IgnoreFalse = false,
                                           Content = commonPanel,
                                           DataContext = panel
                                       };
                return tabItem;
            }
            return base.GenerateTab(panel);
        }
    }
}
