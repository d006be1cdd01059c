/*
 * Adds a second outline, the zoom space, on top of the clipped convex ROI. After the base rebuilds
 * the ROI outline, each update clears `_zoomSpaceGeometry` and, unless ZoomSpace equals
 * Sector.Empty, draws a closed two-arc figure from it. The arc directions come from the ROI's own
 * Sector, not from ZoomSpace. OnRender draws the base outline first, then the zoom outline with
 * its own pen.
 */
using System;
using System.Windows;
using System.Windows.Media;
using Alsaren.Modules.RenderModule.View.Adorners.Geometries;

namespace Alsaren.Modules.RenderModule.View.Adorners.Rois
{
    public class ConvexZoomRoiView : ConvexRoiView
    {
        /// <summary>
        /// Defaults to a new Sector, and changes go through the base change callback
        /// OnProperyChaned.
        /// </summary>
        public static readonly DependencyProperty ZoomSpaceProperty = DependencyProperty.Register("ZoomSpace", typeof(Sector), typeof(ConvexZoomRoiView),
                                                                                                  new FrameworkPropertyMetadata(new Sector(),
                                                                                                                                OnProperyChaned));

        /// <summary>
        /// AffectsRender means a pen change only redraws; the zoom geometry is not rebuilt.
        /// </summary>
        public static readonly DependencyProperty ZoomSpacePenProperty = DependencyProperty.Register("ZoomSpacePen", typeof(Pen), typeof(ConvexZoomRoiView),
                                                                                                     new FrameworkPropertyMetadata(DefaultValues.DefaultPen,
                                                                                                                                FrameworkPropertyMetadataOptions
                                                                                                                                    .AffectsRender));

        /// <summary>
        /// Reused on every update: it is cleared and then reopened.
        /// </summary>
        private readonly StreamGeometry _zoomSpaceGeometry = new StreamGeometry();

        public Sector ZoomSpace
        {
            get { return (Sector)GetValue(ZoomSpaceProperty); }
            set { SetValue(ZoomSpaceProperty, value); }
        }

        public Pen ZoomSpacePen
        {
            get { return (Pen)GetValue(ZoomSpacePenProperty); }
            set { SetValue(ZoomSpacePenProperty, value); }
        }

        protected override void OnUpdate()
        {
            // The base runs first, so the ROI outline is rebuilt before the zoom outline.
            base.OnUpdate();
            // Cleared up front so an empty ZoomSpace leaves nothing to draw.
            _zoomSpaceGeometry.Clear();
            // Compared by Equals against Sector.Empty, so the default new Sector() only counts as
            // empty if it equals that value.
            if (!ZoomSpace.Equals(Geometries.Sector.Empty))
            {
                using (var zoomSpaceContext = _zoomSpaceGeometry.Open())
                {
                    // Unfilled but closed: left edge, bottom arc, right edge, top arc back to
                    // TopLeft, the same path as the waveform ROI figure.
                    zoomSpaceContext.BeginFigure(ZoomSpace.TopLeft, false, true);
                    zoomSpaceContext.LineTo(ZoomSpace.BottomLeft, true, true);
                    zoomSpaceContext.ArcTo(ZoomSpace.BottomRight,
                                  new Size(ZoomSpace.BottomRadius, ZoomSpace.BottomRadius),
                                  0,
                                  false,
                                  ((Sector)Geometry).InvertDirection ? SweepDirection.Clockwise : SweepDirection.Counterclockwise,
                                  true,
                                  true);
                    zoomSpaceContext.LineTo(ZoomSpace.TopRight, true, true);
                    zoomSpaceContext.ArcTo(ZoomSpace.TopLeft,
                                           new Size(ZoomSpace.TopRadius, ZoomSpace.TopRadius),
                                           0,
                                           false,
                                           ((Sector)Geometry).InvertDirection ? SweepDirection.Counterclockwise : SweepDirection.Clockwise,
                                           true,
                                           true);
                }
            }
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            // Skips the draw call when the update built no figure.
            if (!_zoomSpaceGeometry.IsEmpty())
            {
                drawingContext.DrawGeometry(Brushes.Transparent, ZoomSpacePen, _zoomSpaceGeometry);
            }
        }
    }
}
