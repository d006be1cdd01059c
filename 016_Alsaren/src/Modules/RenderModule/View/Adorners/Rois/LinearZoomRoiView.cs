/*
 * Adds a zoom-space outline to the linear ROI view. After the base update, `_zoomSpaceGeometry` is
 * cleared and rebuilt as an unfilled closed rectangle from ZoomSpace, but only when ZoomSpace is
 * not Rectangle.Empty and the view is Visible. OnRender draws the base ROI first, then this
 * outline with ZoomSpacePen.
 */
using System.Windows;
using System.Windows.Media;
using Alsaren.Modules.RenderModule.View.Adorners.Geometries;

namespace Alsaren.Modules.RenderModule.View.Adorners.Rois
{
    public class LinearZoomRoiView : LinearRoiView
    {
        /// <summary>
        /// Defaults to a new Rectangle, and changes go through the base change callback
        /// OnProperyChaned.
        /// </summary>
        public static readonly DependencyProperty ZoomSpaceProperty = DependencyProperty.Register("ZoomSpace", typeof(Geometries.Rectangle), typeof(LinearZoomRoiView),
                                                                                                  new FrameworkPropertyMetadata(new Geometries.Rectangle(),
                                                                                                                                OnProperyChaned));

        /// <summary>
        /// AffectsRender, so a pen change redraws without rebuilding the geometry.
        /// </summary>
        public static readonly DependencyProperty ZoomSpacePenProperty = DependencyProperty.Register("ZoomSpacePen", typeof(Pen), typeof(LinearZoomRoiView),
                                                                                                     new FrameworkPropertyMetadata(DefaultValues.DefaultPen,
                                                                                                                                FrameworkPropertyMetadataOptions
                                                                                                                                    .AffectsRender));

        private readonly StreamGeometry _zoomSpaceGeometry = new StreamGeometry();

        public Geometries.Rectangle ZoomSpace
        {
            get { return (Geometries.Rectangle)GetValue(ZoomSpaceProperty); }
            set { SetValue(ZoomSpaceProperty, value); }
        }

        public Pen ZoomSpacePen
        {
            get { return (Pen)GetValue(ZoomSpacePenProperty); }
            set { SetValue(ZoomSpacePenProperty, value); }
        }

        protected override void OnUpdate()
        {
            base.OnUpdate();
            _zoomSpaceGeometry.Clear();
            // Also requires Visible, so hiding the view leaves the zoom geometry empty after the
            // next update.
            if (!ZoomSpace.Equals(Geometries.Rectangle.Empty) && Visibility == Visibility.Visible)
            {
                using (var zoomSpaceContext = _zoomSpaceGeometry.Open())
                {
                    // Three explicit edges, TopLeft to BottomLeft to BottomRight to TopRight;
                    // closing the figure adds the fourth edge back to TopLeft.
                    zoomSpaceContext.BeginFigure(ZoomSpace.TopLeft, false, true);
                    zoomSpaceContext.LineTo(ZoomSpace.BottomLeft, true, true);
                    zoomSpaceContext.LineTo(ZoomSpace.BottomRight, true, true);
                    zoomSpaceContext.LineTo(ZoomSpace.TopRight, true, true);
                }
            }
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            // Drawn without an emptiness check; a cleared geometry simply produces no stroke.
            drawingContext.DrawGeometry(Brushes.Transparent, ZoomSpacePen, _zoomSpaceGeometry);
        }
    }
}
