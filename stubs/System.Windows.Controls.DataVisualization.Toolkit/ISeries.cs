// Stand-in for the WPF Toolkit's ISeries (System.Windows.Controls.DataVisualization.Toolkit): what a Chart holds.
namespace System.Windows.Controls.DataVisualization.Charting
{
    public interface ISeries
    {
    }
}
