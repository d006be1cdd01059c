// Stand-in for the WPF Toolkit's DataPoint (System.Windows.Controls.DataVisualization.Toolkit): one item of a
// series' ItemsSource, with the values read through the series' IndependentValuePath and DependentValuePath.
namespace System.Windows.Controls.DataVisualization.Charting
{
    public class DataPoint
    {
        public DataPoint(object independentValue, object dependentValue)
        {
            ActualIndependentValue = independentValue;
            ActualDependentValue = dependentValue;
        }

        public object ActualIndependentValue { get; private set; }

        public object ActualDependentValue { get; private set; }
    }
}
