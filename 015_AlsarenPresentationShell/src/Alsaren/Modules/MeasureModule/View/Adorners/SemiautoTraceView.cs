/*
 * Draws a Doppler trace measurement: a maximum line and a mean line from the bound
 * DopplerTraceGeometry, plus yellow markers for the latest cardiac cycles. The constructor links
 * each PolyLineSegment into its own figure and PathGeometry once. OnUpdateGeometry then only
 * replaces segment points. OnRender draws whichever lines the trace type selects, using the two
 * pen properties. OnUpdateAnnotation anchors the label on the first remaining point of the max
 * line, or of the mean line when the max line is empty.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Alsaren.Models.Adorners.DopplerTraces;
using Alsaren.Models.Base.Functions;
using Alsaren.Modules.RenderModule.View.Adorners;
using System.Collections.Generic;
using System.Linq;

namespace Alsaren.Modules.MeasureModule.View.Adorners
{
    public class SemiautoTraceView:MeasureAdornerViewBase
    {
        #region DependencyProperty
        /// <summary>
        /// AreaHeight is the y value where the cycle marker lines end. Like Geometry, it goes
        /// through OnPointsChanged, while the two pen properties are AffectsRender, so a pen change
        /// only redraws.
        /// </summary>
        public static readonly DependencyProperty AreaHeightProperty = DependencyProperty.Register("AreaHeight", typeof(double), typeof(SemiautoTraceView),
            new FrameworkPropertyMetadata(0.0, OnPointsChanged));


        // MaxTraceLine PenProperty
        public static readonly DependencyProperty MaxTraceLinePenProperty = DependencyProperty.Register(
            "MaxTraceLinePen", typeof(Pen), typeof(SemiautoTraceView), new FrameworkPropertyMetadata(
                DefaultValues.DefaultPen, FrameworkPropertyMetadataOptions.AffectsRender));
        // MeanTraceLine PenProperty
        public static readonly DependencyProperty MeanTraceLinePenProperty = DependencyProperty.Register(
            "MeanTraceLinePen", typeof(Pen), typeof(SemiautoTraceView), new FrameworkPropertyMetadata(
                DefaultValues.DefaultPen, FrameworkPropertyMetadataOptions.AffectsRender));

        // Line Geometry DependencyProperty
        public static readonly DependencyProperty GeometryProperty = DependencyProperty.Register(
            "Geometry", typeof(DopplerTraceGeometry), typeof(SemiautoTraceView), new FrameworkPropertyMetadata(
                DefaultValues.DopplerTraceGeometry, OnPointsChanged));

        #endregion

        #region Properties

        public double AreaHeight
        {
            get
            {
                return (double)GetValue(AreaHeightProperty);
            }
            set
            {
                SetValue(AreaHeightProperty, value);
            }
        }
        /// <summary>
        /// Gets the Geometry this Visual defines.
        /// </summary>
        protected override Geometry DefiningGeometry
        {
            get
            {
                return _lineGeometry;
            }
        }

        // Gets or sets a the maximal value Pen for the Path.
        public Pen MaxTraceLinePen
        {
            get
            {
                return (Pen)GetValue(MaxTraceLinePenProperty);
            }
            set
            {
                SetValue(MaxTraceLinePenProperty, value);
            }
        }

        // Gets or sets the mean value Pen for the Line.
        public Pen MeanTraceLinePen
        {
            get
            {
                return (Pen)GetValue(MeanTraceLinePenProperty);
            }
            set
            {
                SetValue(MeanTraceLinePenProperty, value);
            }
        }

        // Gets or sets the Geometry for the Line
        public DopplerTraceGeometry Geometry
        {
            get
            {
                return (DopplerTraceGeometry)GetValue(GeometryProperty);
            }
            set
            {
                SetValue(GeometryProperty, value);
            }
        }
        #endregion
        #region 私有成员

        /// <summary>
        /// DefiningGeometry returns this path, while OnRender draws the two trace geometries
        /// directly.
        /// </summary>
        private PathGeometry _lineGeometry = new PathGeometry();
        // Line geometries as Polyline
        private readonly PolyLineSegment _maxTraceLine = new PolyLineSegment();
        private readonly PolyLineSegment _meanTraceLine = new PolyLineSegment();

        // Max trace line geometrices 
        private readonly PathGeometry _maxTraceGeometry = new PathGeometry();
        /// <summary>
        /// Each trace keeps one geometry, figure and segment for the view's life. After the
        /// constructor links them, replacing segment points is enough to change the drawing.
        /// </summary>
        private readonly PathFigure _maxTracePathFigure = new PathFigure();

        // Mean trace line geometrices 
        private readonly PathGeometry _meanTraceGeometry = new PathGeometry();
        private readonly PathFigure _meanTracePathFigure = new PathFigure();
        #endregion

        public SemiautoTraceView()
        {
            _maxTracePathFigure.Segments.Add(_maxTraceLine);
            _maxTraceGeometry.Figures.Add(_maxTracePathFigure);

            _meanTracePathFigure.Segments.Add(_meanTraceLine);
            _meanTraceGeometry.Figures.Add(_meanTracePathFigure);
        }

        //图形更改被触发
        protected override void OnUpdateGeometry()
        {
            // When Geometry is null, both segments keep their previous points.
            IDopplerTraceGeometry geometry = Geometry;
            if (geometry != null)
            {
                _maxTraceLine.Points = new PointCollection(geometry.MaxTraceLine.Select(p => (Point)p));
                // With more than two points, the first becomes StartPoint and leaves the segment,
                // which then holds one point fewer than the trace. OnRender needs more than two
                // segment points, so a three-point trace is stored but not drawn, while four or
                // more points are drawn. With two or fewer, StartPoint keeps its old value.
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

        // The OnRender function (which all UIElements must implement) enables rendering code to run for this UIElement
        protected override void OnRender(DrawingContext drawingContext)
        {
            DopplerTraceGeometry geometry = Geometry;
            if (geometry != null)
            {
                bool maxVisible = false;
                bool meanVisible = false;
                // Any other TraceType leaves both flags false, which also suppresses the cycle
                // markers.
                switch (geometry.TraceType)
                {
                    case ASEType.MaxTrace:
                        maxVisible = true;
                        meanVisible = false;
                        break;
                    case ASEType.MeanTrace:
                        maxVisible = false;
                        meanVisible = true;
                        break;
                    case ASEType.MaxMeanTrace:
                        maxVisible = true;
                        meanVisible = true;
                        break;
                }
                if (maxVisible && _maxTraceLine.Points.Count > 2)
                {
                    // The fill is transparent, so only the pen's outline shows.
                    drawingContext.DrawGeometry(Brushes.Transparent, MaxTraceLinePen, _maxTraceGeometry);
                }
                if (meanVisible && _meanTraceLine.Points.Count > 2)
                {
                    drawingContext.DrawGeometry(Brushes.Transparent, MeanTraceLinePen, _meanTraceGeometry);
                }
                int count = geometry.CardiacCycles.Count;
                // Markers need at least AvgHeartCycle cycles. With 5 cycles and AvgHeartCycle 3,
                // cycles 4, 3 and 2 are marked, newest first. An AvgHeartCycle of 0 or less marks
                // nothing.
                if ((meanVisible || maxVisible) && count >= geometry.AvgHeartCycle)
                {
                    // In WPF, the dash and gap lengths 2 and 4 are multiples of the pen thickness,
                    // here 1. Both pens are built anew on every render.
                    Pen linePen = new Pen { Brush = Brushes.Yellow, Thickness = 1, DashStyle = new DashStyle(new double[] { 2, 4 }, 0) };
                    Pen crossPen = new Pen { Brush = Brushes.Yellow, Thickness = 1 };
                    for (int i = 0; i < geometry.AvgHeartCycle; i++)
                    {
                        CardiacCycle cycle = geometry.CardiacCycles[count - 1 - i];
                        // Only the oldest marked cycle also gets a line at its systole start.
                        // Together the lines run from that start through each marked cycle's
                        // diastole end.
                        if (i >= geometry.AvgHeartCycle-1)
                        {
                            Point start = cycle.SystoleStart;
                            // Each vertical line spans y = 0 to AreaHeight at the event's x.
                            drawingContext.DrawLine(linePen, new Point(start.X, 0), new Point(start.X, AreaHeight));
                        }
                        Point end = cycle.DiastoleEnd;
                        drawingContext.DrawLine(linePen, new Point(end.X, 0), new Point(end.X, AreaHeight));

                        // Draws a plus sign centred on the peak systolic point, with arms of 5
                        // units each way.
                        Point cross1 = new Point(cycle.PeakSystolic.X, cycle.PeakSystolic.Y - 5);
                        Point cross2 = new Point(cycle.PeakSystolic.X, cycle.PeakSystolic.Y + 5);
                        Point cross3 = new Point(cycle.PeakSystolic.X - 5, cycle.PeakSystolic.Y);
                        Point cross4 = new Point(cycle.PeakSystolic.X + 5, cycle.PeakSystolic.Y);
                        drawingContext.DrawLine(crossPen, cross1, cross2);
                        drawingContext.DrawLine(crossPen, cross3, cross4);
                    }
                }
            }
            // The base rendering is drawn last, so it lies above the traces and markers.
            base.OnRender(drawingContext);
        }

        protected override List<Geometry> OnUpdateCalliper()
        {
            // A trace produces no calliper marks.
            return new List<Geometry>();
        }
        protected override void OnUpdateAnnotation(out Point location, out FormattedText formattedText)
        {
            // A label is produced whenever either segment holds a point, even if OnRender draws
            // neither line.
            if (_maxTraceLine.Points.Count > 0 || _meanTraceLine.Points.Count > 0)
            {
                formattedText = GetFormattedText();
                double width = formattedText.Width;
                double height = formattedText.Height;

                //避免文字中心到对齐中心的偏差，修正垂直方向位置
                double verticalRectify = (formattedText.Height - formattedText.Baseline + formattedText.Extent) / 2;
                double offsetX = 0;
                double offsetY = 0;

                // Because the first trace point moved to StartPoint, Points[0] is the second trace
                // point whenever the trace had more than two.
                location = _maxTraceLine.Points.Count > 0 ? _maxTraceLine.Points[0] : _meanTraceLine.Points[0];
                // After this shift up and left by CalliperSize, the switch on a constant applies
                // only the LeftTop offsets: left by the text width and up by verticalRectify.
                location.Offset(-CalliperSize, -CalliperSize);

                // This version's AnnotationSetting.Alignment (Down, Middle, Top) is the base's fixed placement, under the
                // base's names for the same offsets (MeasureAdornerViewBase.OnUpdateAnnotation).
                switch (Infrastructure.Enums.AlignmentEnum.LeftTop)
                {
                    case Infrastructure.Enums.AlignmentEnum.RightTop:
                        offsetY = -verticalRectify;
                        break;
                    case Infrastructure.Enums.AlignmentEnum.RightBottom:
                        offsetX = -width / 2;
                        offsetY = -height;
                        break;
                    case Infrastructure.Enums.AlignmentEnum.LeftTop:
                        offsetX = -width;
                        offsetY = -verticalRectify;
                        break;
                }

                // Only negative coordinates are clamped, to 0; nothing limits the label at the
                // right or bottom edge.
                location.Offset(offsetX, offsetY);

                //处理边界出界情况
                if (location.X < 0)
                {
                    location.X = 0;
                }
                if (location.Y < 0)
                {
                    location.Y = 0;
                }
            }
            else
            {
                // (-1, -1) with null text marks that there is no trace to label.
                location = new Point(-1, -1);
                formattedText = null;
            }
        }
    }
}
