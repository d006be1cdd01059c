/*
 * A toggle button that calls StartToConfig on its data context when that context is a
 * BarGraphLine, then runs the normal toggle.
 */
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Windows.Controls;
using Alsaren.Modules.MeasureModule.View.OBGraphs;
using Alsaren.Presentation.Controls.Primitives;

namespace Alsaren.Presentation.Shell.MeasureModule.OBTables
{
    public class BarGraphLineConfigButton : AlsarenToggleButton
    {
        protected override void OnToggle()
        {
            var dataContext = (DataContext as BarGraphLine);
            // Any other data context, or none, skips StartToConfig, but the button still toggles.
            if (dataContext != null)
            {
                dataContext.StartToConfig();
            }
            base.OnToggle();
        }
    }
}
