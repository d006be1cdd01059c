/*
 * Adds a dashed depth guide line to the location marker. The guide runs from where the line from
 * the probe origin to the single measurement point meets the visible image edge, up to that point.
 * It is drawn only when IsConvexBoundary and ShowDepthGuideLine are both set and exactly one point
 * exists. ProbeOriginPoint and ShowDepthGuideLine are bound automatically from the enclosing
 * visual area and the shared measure settings; the boundary properties are set from outside. A
 * change to any of these properties redraws the view unless updates are paused, and OnRender then
 * recomputes the crossing.
 */
using Alsaren.Modules.RenderModule.View.Containers.Common;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using Alsaren.Modules.RenderModule.View;

namespace Alsaren.Modules.MeasureModule.View.Adorners
{
    public class DepthView : LocationView
    {
        /// <summary>
        /// Changes go to OnPointsPropertyChanged, which only redraws.
        /// </summary>
        public static readonly DependencyProperty ProbeOriginPointProperty = DependencyProperty.Register("ProbeOriginPoint",
                                                                              typeof(Point), typeof(DepthView), new FrameworkPropertyMetadata(PointExtension.Empty, OnPointsPropertyChanged));

        /// <summary>
        /// The boundary properties and the guide switch share one callback, so a change to any of
        /// them redraws the guide.
        /// </summary>
        public static readonly DependencyProperty IsConvexBoundaryProperty = DependencyProperty.Register("IsConvexBoundary", 
                                                                             typeof(bool), typeof(DepthView), new FrameworkPropertyMetadata(false, OnShowDepthGuideLineRelatedPropertyChanged));
        public static readonly DependencyProperty ImageBoundaryProperty = DependencyProperty.Register("ImageBoundary",
                                                                          typeof(Geometry), typeof(DepthView), new FrameworkPropertyMetadata(null, OnShowDepthGuideLineRelatedPropertyChanged));
        public static readonly DependencyProperty ViewPortBoundaryProperty = DependencyProperty.Register("ViewPortBoundary", 
                                                                            typeof(RectangleGeometry), typeof(DepthView), new FrameworkPropertyMetadata(null, OnShowDepthGuideLineRelatedPropertyChanged));
        public static readonly DependencyProperty ShowDepthGuideLineProperty = DependencyProperty.Register("ShowDepthGuideLine", 
                                                                               typeof(bool), typeof(DepthView), new FrameworkPropertyMetadata(false, OnShowDepthGuideLineRelatedPropertyChanged));

        public RectangleGeometry ViewPortBoundary
        {
            get { return (RectangleGeometry)GetValue(ViewPortBoundaryProperty); }
            set { SetValue(ViewPortBoundaryProperty, value); }
        }
        public Geometry ImageBoundary
        {
            get { return (Geometry)GetValue(ImageBoundaryProperty); }
            set { SetValue(ImageBoundaryProperty, value); }
        }
        public Point ProbeOriginPoint
        {
            get { return (Point)GetValue(ProbeOriginPointProperty); }
            set { SetValue(ProbeOriginPointProperty, value); }
        }
        public bool IsConvexBoundary
        {
            get { return (bool)GetValue(IsConvexBoundaryProperty); }
            set { SetValue(IsConvexBoundaryProperty, value); }
        }
        public bool ShowDepthGuideLine
        {
            get { return (bool)GetValue(ShowDepthGuideLineProperty); }
            set { SetValue(ShowDepthGuideLineProperty, value); }
        }

        /// <summary>
        /// Only invalidates the visual, because the guide is computed in OnRender; nothing happens
        /// while IsUpdatePaused is set.
        /// </summary>
        protected static void OnPointsPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
			DepthView view = obj as DepthView;

            if (view != null && !view.IsUpdatePaused)
            {
				view.InvalidateVisual();
            }
        }

        protected static void OnShowDepthGuideLineRelatedPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            DepthView view = obj as DepthView;

            if (view != null && !view.IsUpdatePaused)
            {
                view.InvalidateVisual();
            }
        }

        /// <summary>
        /// Removes the two bindings SetAutoBinding adds, after the base clears its own.
        /// </summary>
        protected override void ClearAutoBinding()
        {
            base.ClearAutoBinding();
            BindingOperations.ClearBinding(this, ProbeOriginPointProperty);
            BindingOperations.ClearBinding(this, ShowDepthGuideLineProperty);
        }

        protected override void SetAutoBinding()
        {
            base.SetAutoBinding();
            // Auto-binding applies only when the DataContext is a DepthViewModel; otherwise both
            // properties keep their current values.
            var vm = this.DataContext as DepthViewModel;
            if (vm != null)
            {                
                // Both bindings look up the nearest VisualAreaControlBase ancestor: one reads
                // ProbeOriginPoint from its DataContext, the other reads its ConvertMatrix.
                var probeOriginBinding = new Binding("DataContext.ProbeOriginPoint") { Mode = BindingMode.OneWay, RelativeSource = new RelativeSource() { AncestorType = typeof(Alsaren.Modules.RenderModule.View.Containers.Common.VisualAreaControlBase) } };
                var motionMatrixBinding = new Binding("ConvertMatrix") { Mode = BindingMode.OneWay, RelativeSource = new RelativeSource() { AncestorType = typeof(Alsaren.Modules.RenderModule.View.Containers.Common.VisualAreaControlBase) } };

                // The multi-binding passes both values to PointTransformExtension.Converter, so
                // ProbeOriginPoint updates when either the origin or the matrix changes.
                MultiBinding multiBinding = new MultiBinding() { Mode = BindingMode.OneWay, Converter = PointTransformExtension.Converter };
                multiBinding.Bindings.Add(probeOriginBinding);
                multiBinding.Bindings.Add(motionMatrixBinding);

                SetBinding(ProbeOriginPointProperty, multiBinding);

                // Bound to the shared MeasureSettingVM instance, so every DepthView bound this way
                // follows the same setting.
                var showDepthGuideLine = new Binding("ShowDepthGuideLine") { Mode = BindingMode.OneWay, Source = MeasureSettingVM.Instance };
                SetBinding(ShowDepthGuideLineProperty, showDepthGuideLine);
            }                      
        }

        #region
        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            // Without IsConvexBoundary the guide is not drawn, and it needs exactly one point.
            if (IsConvexBoundary && ShowDepthGuideLine && Points != null && Points.Count == 1)
            {
                Point? intesectionPoint = GetIntersectionPoint(Points[0]);
                if (intesectionPoint != null)
                {
                    // Flat dash caps keep each dash at the length given in StrokeDashArray,
                    // without extending it by the pen thickness.
                    Pen linePen = new Pen(Stroke, StrokeThickness) { DashStyle = new DashStyle(StrokeDashArray, 0), DashCap = PenLineCap.Flat };
                    // The guide covers only the stretch between the boundary crossing and the
                    // point.
                    drawingContext.DrawLine(linePen, intesectionPoint.Value, Points[0]);
                }
            }
        }

        /// <summary>
        /// The image outline clipped to the viewport is widened with CalliperPen into a thin band,
        /// and the probe-to-point line is widened the same way. The overlap of the two bands is
        /// then flattened, and the centre of the bounds of its last figure is taken as the
        /// crossing. No overlap gives null.
        /// </summary>
        private Point? GetIntersectionPoint(Point mousePos)
        {
            PathGeometry pathGeometry1 = new CombinedGeometry() { GeometryCombineMode = GeometryCombineMode.Intersect, Geometry1 = ImageBoundary, Geometry2 = ViewPortBoundary }.GetWidenedPathGeometry(CalliperPen);
            PathGeometry pathGeometry2 = new LineGeometry(ProbeOriginPoint, mousePos).GetWidenedPathGeometry(CalliperPen);
            CombinedGeometry combinedGeometry = new CombinedGeometry(GeometryCombineMode.Intersect, pathGeometry1, pathGeometry2);
            PathGeometry pathGeometry = combinedGeometry.GetFlattenedPathGeometry();
            if (pathGeometry.Figures.Count > 0)
            {
                Rect r = new PathGeometry(new PathFigure[] { pathGeometry.Figures[pathGeometry.Figures.Count - 1] }).Bounds;
                return new Point(r.Left + r.Width / 2, r.Top + r.Height / 2);
            }
            return null;
        }
        #endregion
    }
}
