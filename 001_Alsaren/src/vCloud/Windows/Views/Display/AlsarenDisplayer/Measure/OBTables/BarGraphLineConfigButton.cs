/*
 * A toggle button that, on each toggle, asks a BarGraphLine data context to start its
 * configuration before the base toggle behavior runs.
 */
using System.Windows;
using Alsaren.Modules.MeasureModule.View.OBGraphs;
using Alsaren.Presentation.Controls.Primitives;

namespace vCloud.Windows.Views.Display.AlsarenDisplayer.Measure.OBTables
{
    public class BarGraphLineConfigButton : AlsarenToggleButton
    {
        protected override void OnToggle()
        {
            if (DataContext is BarGraphLine barGraphLine) barGraphLine.StartToConfig();
            base.OnToggle();
        }
    }
}
