/*
 * A shape that strokes an open polyline through Points and can place a filled circle on each
 * vertex. Whenever Points is replaced, the property-changed callback rebuilds the PathGeometry
 * used as DefiningGeometry, and the base Shape strokes that geometry. OnRender then draws the
 * circles on top, using CanFillVertex, VertexRadius and VertexFillBrush. Each of these three
 * properties is marked AffectsRender, so changing one redraws the shape.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Alsaren.Presentation.Controls.CustomControls
{
    public class VertexFilledPolyline : Shape
    {
        public static readonly DependencyProperty CanFillVertexProperty =
            DependencyProperty.Register("CanFillVertex", typeof(bool), typeof(VertexFilledPolyline),
                                        new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty VertexRadiusProperty =
            DependencyProperty.Register("VertexRadius", typeof(double), typeof(VertexFilledPolyline),
                                        new FrameworkPropertyMetadata(3.0d, FrameworkPropertyMetadataOptions.AffectsRender));
        public static readonly DependencyProperty VertexFillBrushProperty =
            DependencyProperty.Register("VertexFillBrush", typeof(Brush), typeof(VertexFilledPolyline),
                                        new FrameworkPropertyMetadata(Brushes.DarkGray, FrameworkPropertyMetadataOptions.AffectsRender));
        public static readonly DependencyProperty PointsProperty =
            DependencyProperty.Register("Points", typeof(PointCollection), typeof(VertexFilledPolyline),
                                        new FrameworkPropertyMetadata(null,
                                            FrameworkPropertyMetadataOptions.AffectsRender,
                                            PointsPropertyChangedCallback));
        /// <summary>
        /// A single geometry instance is created once and refilled in place. DefiningGeometry
        /// always returns this same object.
        /// </summary>
        private readonly PathGeometry _polyline;
        public PointCollection Points
        {
            get { return (PointCollection)GetValue(PointsProperty); }
            set { SetValue(PointsProperty, value); }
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

        protected override Geometry DefiningGeometry
        {
            get { return _polyline; }
        }

        public VertexFilledPolyline()
        {
            _polyline = new PathGeometry();
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            // Circles are drawn only when enabled and there is at least one point. The line stroke
            // from base.OnRender is drawn either way.
            if (CanFillVertex && Points != null && Points.Count > 0)
            {
                // The first and last vertices always get a circle. An inner vertex is skipped when
                // it lies closer than VertexRadius to its predecessor. With points (0,0), (2,0)
                // and (10,0) and radius 3, the middle point is 2 away, so only the two end circles
                // are drawn.
                for (int i = 0; i < Points.Count; i++)
                {
                    //若相邻点的距离小于圆的半径，不绘制圆
                    if (i > 0 && i < Points.Count - 1 && (Points[i] - Points[i - 1]).Length < VertexRadius)
                    {
                        continue;
                    }
                    // No pen is passed, so each circle is filled only, with the same value used
                    // for both radii.
                    drawingContext.DrawEllipse(VertexFillBrush, null, Points[i], VertexRadius, VertexRadius);
                }
            }
        }
        /// <summary>
        /// Clears the old figures first, so a null or empty collection leaves an empty geometry and
        /// draws nothing.
        /// </summary>
        private static void PointsPropertyChangedCallback(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            var line = (VertexFilledPolyline)o;
            line._polyline.Figures.Clear();

            if (line.Points != null && line.Points.Count > 0)
            {
                // The segment is attached to the figure before it is filled. Points added
                // afterward still belong to the same segment object, so they end up in the figure.
                var polyLineSegment = new PolyLineSegment();

                //绘制线段
                line._polyline.Figures.Add(new PathFigure(line.Points[0],
                                                          new[] { polyLineSegment },
                                                          false));

                // Index 0 is the figure's start point, so the segment receives only the remaining
                // points.
                for (int i = 1; i < line.Points.Count; i++)
                {
                    polyLineSegment.Points.Add(line.Points[i]);
                }
            }
        }
    }
}
