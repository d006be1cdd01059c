/*
 * Tab generator for AVI view models, both the standard and the SimpleUI one. For these it builds a
 * tab whose content is a ReplayCommonPanel wrapping a new AviReplayPanel, with the panel as
 * DataContext. Any other panel goes to the base TabGenerator.
 */
using Alsaren.Modules.Avi.View.ViewModels;
using Alsaren.Modules.SimpleUIModule.View.V2;

using Alsaren.Modules.TouchPanelModule;
using Alsaren.Presentation.Controls.Primitives;
using Alsaren.Presentation.Shell.TouchPanelModule;

namespace Alsaren.Presentation.Shell.Storages.Avi
{
    public class AviTabGenerator : TabGenerator
    {
        public override AlsarenTabItem GenerateTab(IPanel panel)
        {
            if (panel is AviViewModel || panel is SimpleUIAviViewModel)
            {
                // Each call builds new panel instances; none are shared between tabs.
                var subPanel = new AviReplayPanel();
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
