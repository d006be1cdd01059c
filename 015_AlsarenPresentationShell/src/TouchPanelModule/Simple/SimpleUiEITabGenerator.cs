/*
 * Creates touch panel tabs. An EI mode view model gets a tab whose content is a new EIPanelCommon
 * with that view model as its data context, and every other panel type is left to the base
 * generator.
 */
using Alsaren.Modules.TouchPanelModule;
using Alsaren.Modules.TouchPanelModule.EI;
using Alsaren.Presentation.Shell.TouchPanelModule.Simple.EIMode;
using Alsaren.Presentation.Controls.Primitives;

namespace Alsaren.Presentation.Shell.TouchPanelModule.Simple
{
    /// <summary>
    /// This overrides only GenerateTab, so all other tab behaviour comes from TabGenerator.
    /// </summary>
    public class SimpleUiEITabGenerator : TabGenerator
    {
        /// <summary>
        /// Generates a tab for a specified panel instance.
        /// </summary>
        public override Alsaren.Presentation.Controls.Primitives.AlsarenTabItem GenerateTab(IPanel panel)
        {
            // The type test also matches subclasses of EIModeViewModel, while a null panel fails
            // it and falls through to the base call.
            if (panel is EIModeViewModel)
            {
                // Every call builds a fresh EIPanelCommon, and with it four new EI sub-panel
                // instances. DataContext is the panel itself, so the tab's bindings resolve
                // against it.
                return new Alsaren.Presentation.Controls.Primitives.AlsarenTabItem()
                {
                    IgnoreFalse = false,
                    Content = new EIPanelCommon(),
                    DataContext = panel
                };
            }

            // Non-EI panels, and null, get whatever tab the base generator produces.
            return base.GenerateTab(panel);
        }

    }
}
