/*
 * Makes touch-panel tabs: an EIModeViewModel gets a tab holding a new EIPanelCommon bound to it,
 * with IgnoreFalse off, and any other panel falls back to the base TabGenerator.
 */
using Alsaren.Modules.TouchPanelModule;
using Alsaren.Modules.TouchPanelModule.EI;
using Alsaren.Presentation.Controls.Primitives;

namespace Alsaren.Presentation.Shell.TouchPanelModule.EIMode
{
    public class EITabGenerator : TabGenerator
    {
        public override AlsarenTabItem GenerateTab(IPanel panel)
        {
            if (panel is EIModeViewModel)
            {
                return new AlsarenTabItem { IgnoreFalse = false, Content = new EIPanelCommon(), DataContext = panel };
            }
            return base.GenerateTab(panel);
        }
    }
}
