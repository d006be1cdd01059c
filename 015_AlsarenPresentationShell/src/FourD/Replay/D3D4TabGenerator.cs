/*
 * Builds a tab for a touch panel. A D3D4ViewModel gets a tab hosting a new ReplayCommon control
 * with the panel as its data context; any other panel falls back to the base generator.
 */
using Alsaren.Modules.FourD.View.Replay;
using Alsaren.Modules.TouchPanelModule;
using Alsaren.Presentation.Controls.Primitives;
using Alsaren.Presentation.Shell.TouchPanelModule;

namespace Alsaren.Presentation.Shell.FourD.Replay
{
    public class D3D4TabGenerator : TabGenerator
    {
        public override AlsarenTabItem GenerateTab(IPanel panel)
        {
            if (panel is D3D4ViewModel)
            {
                return new AlsarenTabItem
                {
                    IgnoreFalse = false,
                    Content = new ReplayCommon(),
                    DataContext = panel
                };
            }

            return base.GenerateTab(panel);
        }
    }
}
