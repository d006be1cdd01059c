// Stand-in for the WPF Toolkit's Chart (System.Windows.Controls.DataVisualization.Toolkit): a control that
// holds the series its XAML lists. It draws nothing.
using System.Collections.ObjectModel;
using System.Windows.Markup;

namespace System.Windows.Controls.DataVisualization.Charting
{
    [ContentProperty("Series")]
    public class Chart : Control
    {
        private readonly Collection<ISeries> _series = new Collection<ISeries>();

        public Collection<ISeries> Series
        {
            get { return _series; }
        }
    }
}
