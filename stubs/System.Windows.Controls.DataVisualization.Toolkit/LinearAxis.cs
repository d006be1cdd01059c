// Stand-in for the WPF Toolkit's LinearAxis (System.Windows.Controls.DataVisualization.Toolkit): a numeric axis,
// horizontal (X) or vertical (Y), laid over the chart's plot area. Its range is the Minimum and Maximum set on it
// (no automatic range: an axis without them has none yet); it turns a value into a distance in pixels from its
// start along its length. A change of its range or size raises Updated, and the chart redraws its series.
namespace System.Windows.Controls.DataVisualization.Charting
{
    public enum AxisOrientation
    {
        X,
        Y
    }

    public struct AxisRange
    {
        public AxisRange(double? maximum) : this()
        {
            Maximum = maximum;
        }

        public double? Maximum { get; private set; }
    }

    public class LinearAxis : Control
    {
        /// <summary>
        /// The maximum as a dependency property, so a view can bind it (the OB growth curve's value axis).
        /// </summary>
        public static readonly DependencyProperty MaximumProperty =
            DependencyProperty.Register("Maximum", typeof(double?), typeof(LinearAxis),
                new PropertyMetadata(null, (d, e) => ((LinearAxis)d).OnUpdated()));

        private double? _minimum;
        private double? _interval;

        public event EventHandler Updated;

        public AxisOrientation Orientation { get; set; }

        public double? Minimum
        {
            get { return _minimum; }
            set { _minimum = value; OnUpdated(); }
        }

        public double? Maximum
        {
            get { return (double?)GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }

        public double? Interval
        {
            get { return _interval; }
            set { _interval = value; OnUpdated(); }
        }

        public double? ActualMinimum
        {
            get { return _minimum; }
        }

        public double? ActualMaximum
        {
            get { return Maximum; }
        }

        public double ActualInterval
        {
            get { return _interval ?? double.NaN; }
        }

        public AxisRange Range
        {
            get { return new AxisRange(Maximum); }
        }

        /// <summary>
        /// Distance of the value from the axis' start (its left end for X, its bottom for Y), in pixels; NaN while
        /// the axis has no range or the value is none.
        /// </summary>
        public double? GetPlotAreaCoordinate(object value)
        {
            var maximum = Maximum;
            if (value == null || !_minimum.HasValue || !maximum.HasValue || maximum.Value == _minimum.Value)
            {
                return double.NaN;
            }

            var length = Orientation == AxisOrientation.X ? ActualWidth : ActualHeight;
            var number = Convert.ToDouble(value, Globalization.CultureInfo.InvariantCulture);
            return (number - _minimum.Value) / (maximum.Value - _minimum.Value) * length;
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            OnUpdated();
        }

        private void OnUpdated()
        {
            var handler = Updated;
            if (handler != null) handler(this, EventArgs.Empty);
        }
    }
}
