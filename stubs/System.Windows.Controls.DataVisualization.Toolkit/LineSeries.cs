// Stand-in for the WPF Toolkit's LineSeries (System.Windows.Controls.DataVisualization.Toolkit): a series whose
// points come from ItemsSource (each item's IndependentValuePath and DependentValuePath properties, a dotted path read
// through each property in turn; read again when an observable source changes), drawn as one
// polyline in its Background brush, scaled by the axes of the chart that holds it (X: independent, Y: dependent).
// Derived series may keep their own points (ActiveDataPoints) and build the line themselves (UpdateShape).
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Media;

namespace System.Windows.Controls.DataVisualization.Charting
{
    public class LineSeries : Control, ISeries
    {
        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(LineSeries),
                new PropertyMetadata(null, (d, e) => ((LineSeries)d).OnItemsSourceChanged(e.OldValue as INotifyCollectionChanged)));

        private readonly List<DataPoint> _activeDataPoints = new List<DataPoint>();
        private IList<DataPoint> _dataPoints = new DataPoint[] { };
        private PointCollection _shape = new PointCollection();

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public string IndependentValuePath { get; set; }

        public string DependentValuePath { get; set; }

        public LinearAxis ActualIndependentAxis { get; internal set; }

        public LinearAxis ActualDependentRangeAxis { get; internal set; }

        protected bool UpdatingDataPoints { get; private set; }

        protected virtual IEnumerable<DataPoint> ActiveDataPoints
        {
            get { return _activeDataPoints; }
        }

        protected virtual void OnDataPointsChanged(IList<DataPoint> newDataPoints, IList<DataPoint> oldDataPoints)
        {
            UpdatingDataPoints = true;
            foreach (var dataPoint in oldDataPoints)
            {
                RemoveDataPoint(dataPoint);
            }
            foreach (var dataPoint in newDataPoints)
            {
                AddDataPoint(dataPoint);
            }
            UpdatingDataPoints = false;
            UpdateDataPoints(newDataPoints);
        }

        protected virtual void AddDataPoint(DataPoint dataPoint)
        {
            _activeDataPoints.Add(dataPoint);
        }

        protected virtual void RemoveDataPoint(DataPoint dataPoint)
        {
            _activeDataPoints.Remove(dataPoint);
        }

        protected virtual void UpdateDataPoints(IEnumerable<DataPoint> dataPoints)
        {
            Redraw();
        }

        /// <summary>
        /// Places the active points by the axes (Y grows upwards) and makes them the line.
        /// </summary>
        protected virtual void UpdateShape()
        {
            var height = ActualDependentRangeAxis.GetPlotAreaCoordinate(ActualDependentRangeAxis.Range.Maximum).Value;
            UpdateShapeFromPoints(ActiveDataPoints.Select(dataPoint => new Point(
                ActualIndependentAxis.GetPlotAreaCoordinate(dataPoint.ActualIndependentValue).Value,
                height - ActualDependentRangeAxis.GetPlotAreaCoordinate(dataPoint.ActualDependentValue).Value)));
        }

        protected void UpdateShapeFromPoints(IEnumerable<Point> points)
        {
            _shape = new PointCollection(points);
            InvalidateVisual();
        }

        /// <summary>
        /// Called by the chart when the series gets its axes or an axis changes.
        /// </summary>
        internal void Redraw()
        {
            if (ActualIndependentAxis != null && ActualDependentRangeAxis != null && !UpdatingDataPoints)
            {
                UpdateShape();
            }
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            if (_shape.Count < 2)
            {
                return;
            }

            var geometry = new StreamGeometry();
            using (var context = geometry.Open())
            {
                context.BeginFigure(_shape[0], false, false);
                context.PolyLineTo(_shape.Skip(1).ToList(), true, false);
            }
            geometry.Freeze();
            drawingContext.DrawGeometry(null, new Pen(Background ?? Foreground, 1), geometry);
        }

        /// <summary>
        /// A new source is read at once, and again whenever it reports a change of its items.
        /// </summary>
        private void OnItemsSourceChanged(INotifyCollectionChanged oldSource)
        {
            if (oldSource != null)
            {
                oldSource.CollectionChanged -= OnItemsSourceCollectionChanged;
            }
            var newSource = ItemsSource as INotifyCollectionChanged;
            if (newSource != null)
            {
                newSource.CollectionChanged += OnItemsSourceCollectionChanged;
            }
            ReadItemsSource();
        }

        private void OnItemsSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            ReadItemsSource();
        }

        private void ReadItemsSource()
        {
            var newDataPoints = new List<DataPoint>();
            if (ItemsSource != null)
            {
                foreach (var item in ItemsSource)
                {
                    newDataPoints.Add(new DataPoint(ReadValue(item, IndependentValuePath), ReadValue(item, DependentValuePath)));
                }
            }

            var oldDataPoints = _dataPoints;
            _dataPoints = newDataPoints;
            OnDataPointsChanged(newDataPoints, oldDataPoints);
        }

        private static object ReadValue(object item, string path)
        {
            if (item == null || string.IsNullOrEmpty(path))
            {
                return item;
            }
            // A dotted path (e.g. "Item1.Value") reads through each property in turn.
            foreach (var name in path.Split('.'))
            {
                var property = item == null ? null : item.GetType().GetProperty(name);
                item = property == null ? null : property.GetValue(item, null);
            }
            return item;
        }
    }
}
