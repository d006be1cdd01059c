/*
 * A line-chart series that draws one polyline from the whole current point list each time the
 * shape is refreshed. It does not update point by point. OnDataPointsChanged keeps the latest list
 * and hands it on to the base class. UpdateDataPoints triggers UpdateShape once a dependent axis
 * exists, and UpdateShape turns every active point into plot-area coordinates before passing them
 * to UpdateShapeFromPoints.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls.DataVisualization.Charting;
using System.Windows.Media;
using System.Linq;

namespace Alsaren.Presentation.Controls.CustomControls
{
    public class SimpleLineSeries : LineSeries
    {
        /// <summary>
        /// Registered with defaults of 1.0 for LineThickness, false for CanFillVertex, 5.0 for
        /// VertexRadius and DarkGray for VertexFillBrush.
        /// </summary>
        public static readonly DependencyProperty LineThicknessProperty =
            DependencyProperty.Register("LineThickness", typeof(double), typeof(SimpleLineSeries), new UIPropertyMetadata(1.0));
        public static readonly DependencyProperty CanFillVertexProperty =
            DependencyProperty.Register("CanFillVertex", typeof(bool), typeof(SimpleLineSeries), new UIPropertyMetadata(false));
        public static readonly DependencyProperty VertexRadiusProperty =
            DependencyProperty.Register("VertexRadius", typeof(double), typeof(SimpleLineSeries), new UIPropertyMetadata(5.0));
        public static readonly DependencyProperty VertexFillBrushProperty =
           DependencyProperty.Register("VertexFillBrush", typeof(Brush), typeof(SimpleLineSeries), new UIPropertyMetadata(Brushes.DarkGray));

        public double LineThickness
        {
            get { return (double)GetValue(LineThicknessProperty); }
            set { SetValue(LineThicknessProperty, value); }
        }
        public bool CanFillVertex
        {
            get { return (bool)GetValue(CanFillVertexProperty); }
            set { SetValue(CanFillVertexProperty, value); }
        }

        public Brush VertexFillBrush
        {
            get { return (Brush)GetValue(VertexFillBrushProperty); }
            set { SetValue(VertexFillBrushProperty, value); }
        }

        public double VertexRadius
        {
            get { return (double)GetValue(VertexRadiusProperty); }
            set { SetValue(VertexRadiusProperty, value); }
        }
        /// <summary>
        /// Draws from the list captured in OnDataPointsChanged instead of the base class's own
        /// active set.
        /// </summary>
        protected override IEnumerable<DataPoint> ActiveDataPoints
        {
            get { return _dataPoints; }
        }


        /// <summary>
        /// Starts as an empty array, so a redraw before any data arrives yields no points instead
        /// of failing on null.
        /// </summary>
        private IList<DataPoint> _dataPoints;

        public SimpleLineSeries()
            : base()
        {
            _dataPoints = new DataPoint[] { };
        }


        /// <summary>
        /// Redraws the whole shape from _dataPoints. The incoming sequence is not walked. It skips
        /// the redraw while the base class is still updating or before a dependent axis is
        /// attached.
        /// </summary>
        protected override void UpdateDataPoints(IEnumerable<DataPoint> dataPoints)
        {
            if (ActualDependentRangeAxis != null &&
                !UpdatingDataPoints)
            {
                UpdateShape();
            }
        }

        protected override void OnDataPointsChanged(IList<DataPoint> newDataPoints, IList<DataPoint> oldDataPoints)
        {
            // The list is stored before the base call so that any redraw the base triggers already
            // sees the new points.
            _dataPoints = newDataPoints;
            base.OnDataPointsChanged(newDataPoints, oldDataPoints);
        }

        /// <summary>
        /// Screen y grows downward, so each dependent coordinate is subtracted from the coordinate
        /// of the range maximum. If the maximum maps to 200 and a value maps to 50, the point is
        /// drawn at y = 150, with larger values higher up.
        /// </summary>
        protected override void UpdateShape()
        {
            var maximum = ActualDependentRangeAxis.GetPlotAreaCoordinate(ActualDependentRangeAxis.Range.Maximum).Value;
            Func<DataPoint, Point> convertPoint = dataPoint => new Point(
                                                          ActualIndependentAxis.GetPlotAreaCoordinate(dataPoint.ActualIndependentValue).Value,
                                                          maximum - ActualDependentRangeAxis.GetPlotAreaCoordinate(dataPoint.ActualDependentValue).Value);

            IEnumerable<Point> points = Enumerable.Empty<Point>();

            // A NaN or infinite maximum gives an empty point set, which clears the line instead of
            // plotting unusable coordinates.
            if (CanGraph(maximum))
            {
                // Select is deferred, so the conversion runs when UpdateShapeFromPoints enumerates
                // the sequence.
                points = ActiveDataPoints.Select(convertPoint);
            }

            UpdateShapeFromPoints(points);
        }

        private static bool CanGraph(double value)
        {
            return
                !double.IsNaN(value) &&
                !double.IsNegativeInfinity(value) &&
                !double.IsPositiveInfinity(value) &&
                !double.IsInfinity(value);
        }

        /// <summary>
        /// Adding or removing a single point does nothing here. The drawn points come only from the
        /// list stored in OnDataPointsChanged.
        /// </summary>
        protected override void AddDataPoint(DataPoint dataPoint)
        {
        }


        protected override void RemoveDataPoint(DataPoint dataPoint)
        {
        }
    }
}
