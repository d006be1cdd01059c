// Stand-in for the WPF Toolkit's Chart (System.Windows.Controls.DataVisualization.Toolkit): the series host. It lays
// its axes and series over its whole area, hands each line series the X axis (independent) and Y axis (dependent),
// and has the series redraw when an axis' range or size changes. It draws no axis lines, ticks or legend.
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Markup;
using System.Windows.Media;

namespace System.Windows.Controls.DataVisualization.Charting
{
    [ContentProperty("Series")]
    public class Chart : Control, ISeriesHost
    {
        private readonly ObservableCollection<ISeries> _series = new ObservableCollection<ISeries>();
        private readonly ObservableCollection<LinearAxis> _axes = new ObservableCollection<LinearAxis>();
        private readonly VisualCollection _children;

        public Chart()
        {
            _children = new VisualCollection(this);
            _series.CollectionChanged += OnPartsChanged;
            _axes.CollectionChanged += OnPartsChanged;
        }

        public ObservableCollection<ISeries> Series
        {
            get { return _series; }
        }

        public ObservableCollection<LinearAxis> Axes
        {
            get { return _axes; }
        }

        protected override int VisualChildrenCount
        {
            get { return _children.Count; }
        }

        protected override Visual GetVisualChild(int index)
        {
            return _children[index];
        }

        protected override Size MeasureOverride(Size constraint)
        {
            foreach (UIElement child in _children)
            {
                child.Measure(constraint);
            }
            return new Size(double.IsInfinity(constraint.Width) ? 0 : constraint.Width,
                            double.IsInfinity(constraint.Height) ? 0 : constraint.Height);
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            foreach (UIElement child in _children)
            {
                child.Arrange(new Rect(arrangeBounds));
            }
            return arrangeBounds;
        }

        private void OnPartsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            foreach (var axis in _children.OfType<LinearAxis>())
            {
                axis.Updated -= OnAxisUpdated;
            }
            _children.Clear();

            foreach (var axis in _axes)
            {
                _children.Add(axis);
                axis.Updated += OnAxisUpdated;
            }
            var independentAxis = _axes.FirstOrDefault(axis => axis.Orientation == AxisOrientation.X);
            var dependentAxis = _axes.FirstOrDefault(axis => axis.Orientation == AxisOrientation.Y);
            // Only LineSeries are placed and drawn here; any other ISeries in Series never shows,
            // unlike the toolkit's Chart, which also hosts column, bar or pie series.
            foreach (var series in _series.OfType<LineSeries>())
            {
                _children.Add(series);
                series.ActualIndependentAxis = independentAxis;
                series.ActualDependentRangeAxis = dependentAxis;
                series.Redraw();
            }
            InvalidateMeasure();
        }

        private void OnAxisUpdated(object sender, EventArgs e)
        {
            foreach (var series in _series.OfType<LineSeries>())
            {
                series.Redraw();
            }
        }
    }
}
