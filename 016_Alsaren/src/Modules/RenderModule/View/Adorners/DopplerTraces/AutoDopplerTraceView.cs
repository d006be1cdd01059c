/*
 * Draws the automatic Doppler trace over the spectral image: the maximum and mean trace polylines
 * plus yellow markers for the most recent averaged cardiac cycles. OnUpdate copies the point lists
 * from the current DopplerTraceGeometry into polyline segments that the constructor wired into two
 * fixed PathGeometry objects. OnRender then picks which of those geometries to stroke from the
 * trace type. It draws the cycle markers straight from the geometry's cycle list on each render.
 */
using System.Diagnostics.CodeAnalysis; using System.Windows; using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Linq;
using Alsaren.Models.Adorners.DopplerTraces;
using Alsaren.Models.Base.Functions;
using Alsaren.Infrastructure.Utilities;

namespace Alsaren.Modules.RenderModule.View.Adorners.DopplerTraces
{
   

    public class AutoDopplerTraceView : SychroAdornerViewBase<DopplerTraceGeometry>
    {
     

        /// <summary>
        /// Identifies the <see cref="MaxTraceLinePen"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty MaxTraceLinePenProperty =
            DependencyProperty.Register("MaxTraceLinePen", typeof(Pen), typeof(AutoDopplerTraceView),
            new FrameworkPropertyMetadata(DefaultValues.DefaultPen, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Gets or sets the <see cref="Pen"/> used to draw the DopplerTrace.
        /// </summary>
        public Pen MaxTraceLinePen
        {
            // The metadata registers AffectsRender, so assigning a new pen re-runs OnRender
            // without a geometry update.
            get { return (Pen)GetValue(MaxTraceLinePenProperty); }
            set { SetValue(MaxTraceLinePenProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="MeanTraceLinePen"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty MeanTraceLinePenProperty =
            DependencyProperty.Register("MeanTraceLinePen", typeof(Pen), typeof(AutoDopplerTraceView),
            new FrameworkPropertyMetadata(DefaultValues.DefaultPen, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Gets or sets the <see cref="Pen"/> used to draw the DopplerTrace.
        /// </summary>
        public Pen MeanTraceLinePen
        {
            get { return (Pen)GetValue(MeanTraceLinePenProperty); }
            set { SetValue(MeanTraceLinePenProperty, value); }
        }

        /// <summary>
        /// The maximum line
        /// </summary>
        readonly PolyLineSegment _maxTraceLine = new PolyLineSegment();

        /// <summary>
        /// The mean line
        /// </summary>
        readonly PolyLineSegment _meanTraceLine = new PolyLineSegment();

        /// <summary>
        /// The max trace geometry
        /// </summary>
        readonly PathGeometry _maxTraceGeometry = new PathGeometry();

        /// <summary>
        /// The max trace path figure
        /// </summary>
        readonly PathFigure _maxTracePathFigure = new PathFigure();

        /// <summary>
        /// The mean trace geometry
        /// </summary>
        readonly PathGeometry _meanTraceGeometry = new PathGeometry();

        /// <summary>
        /// The mean trace path figure
        /// </summary>
        readonly PathFigure _meanTracePathFigure = new PathFigure();

        /// <summary>
        /// Initializes a new instance of the <see cref="AutoDopplerTraceView"/> class.
        /// </summary>
        public AutoDopplerTraceView()
        {
            // Segment, figure and geometry are linked once here, so later updates only swap the
            // segment's Points and the same geometry objects are redrawn.
            _maxTracePathFigure.Segments.Add(_maxTraceLine);
            _maxTraceGeometry.Figures.Add(_maxTracePathFigure);

            _meanTracePathFigure.Segments.Add(_meanTraceLine);
            _meanTraceGeometry.Figures.Add(_meanTracePathFigure);
        }

        /// <summary>
        /// Updates this view.
        /// </summary>
        protected override void OnUpdate()
        {
            base.OnUpdate();

            var geometry = Geometry;
            if (geometry != null)
            {
                // Each trace element is converted to a WPF Point by explicit cast, building a
                // fresh collection on each update rather than editing the previous one.
                _maxTraceLine.Points = new PointCollection(geometry.MaxTraceLine.Select(p => (Point)p));
                // With more than two points, the first point becomes the figure's start and is
                // removed from the segment so the polyline does not repeat it; e.g. five points
                // give a start plus four segment points. With two or fewer, every point stays in
                // the segment and the start point keeps its previous value.
                if (_maxTraceLine.Points.Count > 2)
                {
                    _maxTracePathFigure.StartPoint = _maxTraceLine.Points[0];
                    _maxTraceLine.Points.RemoveAt(0);
                }

                _meanTraceLine.Points = new PointCollection(geometry.MeanTraceLine.Select(p => (Point)p));
                if (_meanTraceLine.Points.Count > 2)
                {
                    _meanTracePathFigure.StartPoint = _meanTraceLine.Points[0];
                    _meanTraceLine.Points.RemoveAt(0);
                }
            }
        }

        /// <summary>
        /// Draws the contents.
        /// </summary>
        /// <param name="drawingContext">The drawing instructions for a specific element. This context is provided to the layout system.</param>
        protected override void OnRender(DrawingContext drawingContext)
        {
            var geometry = Geometry;
            if (geometry != null)
            {

                bool isDrawMaxTraceLine = false;
                bool isDrawMeanTraceLine = false;

                // PW strokes only the max trace, CW only the mean trace, Mix both; any other type
                // leaves both flags false, which also suppresses the cycle markers below.
                switch (geometry.TraceType)
                {
                    case ASEType.PW:
                        isDrawMaxTraceLine = true;
                        isDrawMeanTraceLine = false;
                        break;
                    case ASEType.CW:
                        isDrawMaxTraceLine = false;
                        isDrawMeanTraceLine = true;
                        break;
                    case ASEType.Mix:
                        isDrawMaxTraceLine = true;
                        isDrawMeanTraceLine = true;
                        break;
                }


                if (isDrawMaxTraceLine)
                {
                    drawingContext.DrawGeometry(Brushes.Transparent, MaxTraceLinePen, _maxTraceGeometry);
                }


                if (isDrawMeanTraceLine)
                {
                    drawingContext.DrawGeometry(Brushes.Transparent, MeanTraceLinePen, _meanTraceGeometry);
                }


                // Markers need at least AvgHeartCycle detected cycles; with AvgHeartCycle at zero
                // the loop below draws nothing.
                int cardiacCyclesCount = geometry.CardiacCycles.Count;
                if ((isDrawMeanTraceLine || isDrawMaxTraceLine) && cardiacCyclesCount >= geometry.AvgHeartCycle)
                {
                    // Dash lengths scale with pen thickness, so at thickness 1.0 this gives
                    // 2-pixel dashes with 4-pixel gaps.
                    var linePen = new Pen(Brushes.Yellow, 1.0) { DashStyle = new DashStyle(new double[] { 2, 4 }, 0) };
                    var systolePen = new Pen(Brushes.Yellow, 1.0);

                    // Walks backwards from the newest cycle; e.g. with 5 cycles and AvgHeartCycle
                    // 3, i = 0, 1, 2 visit cycles 4, 3 and 2.
                    for (int i = 0; i < geometry.AvgHeartCycle; i++)
                    {
                        var cycle = geometry.CardiacCycles[cardiacCyclesCount - 1 - i];

                        // Only the oldest cycle in the averaged run also gets a systole-start
                        // line, so the dashed lines bracket the whole span from that start to each
                        // diastole end.
                        if (i >= geometry.AvgHeartCycle - 1)
                        {
                            var point = cycle.SystoleStart;
                            drawingContext.DrawLine(linePen, new Point(point.X, 0), new Point(point.X, ParentAreaActualHeight));
                        }

                        var end = cycle.DiastoleEnd;
                        // Vertical markers run the full parent height from y = 0, independent of
                        // the trace's own extent.
                        drawingContext.DrawLine(linePen, new Point(end.X, 0), new Point(end.X, ParentAreaActualHeight));

                        //收缩期最高点
                        Point start = new Point(cycle.PeakSystolic.X, cycle.PeakSystolic.Y - 5);
                        // The peak-systolic point is marked with a plus sign whose arms extend 5
                        // pixels each way, drawn with the solid pen.
                        Point finish = new Point(cycle.PeakSystolic.X, cycle.PeakSystolic.Y + 5);
                        Point left = new Point(cycle.PeakSystolic.X - 5, cycle.PeakSystolic.Y);
                        Point right = new Point(cycle.PeakSystolic.X + 5, cycle.PeakSystolic.Y);

                        drawingContext.DrawLine(systolePen, start, finish);
                        drawingContext.DrawLine(systolePen, left, right);
                    }
                }
            }
        }

    }
}
