// Stand-in for the WPF Toolkit's ISeriesHost (System.Windows.Controls.DataVisualization.Toolkit): what holds the
// series and the axes they are drawn against (the Chart).
using System.Collections.ObjectModel;

namespace System.Windows.Controls.DataVisualization.Charting
{
    public interface ISeriesHost
    {
        ObservableCollection<LinearAxis> Axes { get; }

        ObservableCollection<ISeries> Series { get; }
    }
}
