// Stand-in for the WPF Toolkit's LineSeries (System.Windows.Controls.DataVisualization.Toolkit): a series whose
// points come from ItemsSource. It draws nothing.
using System.Collections;

namespace System.Windows.Controls.DataVisualization.Charting
{
    public class LineSeries : Control, ISeries
    {
        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(LineSeries), new PropertyMetadata(null));

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }
    }
}
