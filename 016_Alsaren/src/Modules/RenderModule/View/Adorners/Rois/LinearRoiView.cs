/*
 * Draws a rectangular region of interest clipped to the visible area. On update, an empty
 * Rectangle or a view that is not Visible clears both intersect operands, so nothing is drawn. A
 * waveform ROI becomes a closed filled rectangle. Any other type becomes its top and bottom edges
 * widened into thin strips. The shape is then paired with the image-and-viewport overlap when both
 * boundaries exist, and OnRender strokes the result.
 */
using System.Windows;
using System.Windows.Media;
using Alsaren.Models.Adorners.Rois;
using Alsaren.Modules.RenderModule.View.Adorners.Geometries;
using Rectangle = Alsaren.Modules.RenderModule.View.Adorners.Geometries.Rectangle;

namespace Alsaren.Modules.RenderModule.View.Adorners.Rois
{
    public class LinearRoiView : SychroAdornerViewBase<Rectangle>
    {
        /// <summary>
        /// Reused across updates; in Intersect mode only the part of the ROI inside Geometry2 is
        /// drawn.
        /// </summary>
        private readonly CombinedGeometry _linearRoi = new CombinedGeometry { GeometryCombineMode = GeometryCombineMode.Intersect };

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            // Reacts to Visibility changes and calls OnUpdate directly, rebuilding as soon as the
            // view becomes visible.
            if (e.Property == VisibilityProperty && IsVisible)
            {
                OnUpdate();
            }
        }

        protected override void OnUpdate()
        {
            // Null operands give an empty intersection, so a previous outline is not left on
            // screen.
            if (Geometries.Rectangle.Empty.Equals(Geometry) || Visibility != Visibility.Visible)
            {
                _linearRoi.Geometry1 = null;
                _linearRoi.Geometry2 = null;
                return;
            }

            var isWaveformRoi = Geometry.RoiType == RoiType.Waveform;
            var roiGeometry = new StreamGeometry();
            Geometry drawingRoiGeometry = roiGeometry;
            if (isWaveformRoi)
            {
                using (var geometryContext = roiGeometry.Open())
                {
                    // Four edges back to TopLeft in a filled, closed figure, which gives area for
                    // the intersection.
                    geometryContext.BeginFigure(Geometry.TopLeft, true, true);
                    geometryContext.LineTo(Geometry.BottomLeft, true, true);
                    geometryContext.LineTo(Geometry.BottomRight, true, true);
                    geometryContext.LineTo(Geometry.TopRight, true, true);
                    geometryContext.LineTo(Geometry.TopLeft, true, true);
                }
            }
            else
            {
                using (var geometryContext = roiGeometry.Open())
                {
                    // Two separate open figures, top edge and bottom edge, with no sides between
                    // them.
                    geometryContext.BeginFigure(Geometry.TopLeft, true, false);
                    geometryContext.LineTo(Geometry.TopRight, true, true);
                    geometryContext.BeginFigure(Geometry.BottomLeft, true, false);
                    geometryContext.LineTo(Geometry.BottomRight, true, true);
                }

                // Lines alone have no area and would vanish in the intersection; widening with a
                // 0.1-thick pen makes them thin filled strips.
                drawingRoiGeometry = roiGeometry.GetWidenedPathGeometry(new Pen(Brushes.White, 0.1));
            }

            // LinearRoi SectorRegion
            if (ImageBoundary == null || ViewPortBoundary == null)
            {
                // Without both boundaries the shape is intersected with itself and drawn
                // unclipped.
                _linearRoi.Geometry1 = drawingRoiGeometry;
                _linearRoi.Geometry2 = drawingRoiGeometry;
            }
            else
            {
                // The visible area is the overlap of image and viewport boundaries, built fresh on
                // each update.
                var viewPort = new CombinedGeometry
                {
                    GeometryCombineMode = GeometryCombineMode.Intersect,
                    Geometry1 = ImageBoundary,
                    Geometry2 = ViewPortBoundary,
                };

                _linearRoi.Geometry1 = drawingRoiGeometry;
                _linearRoi.Geometry2 = viewPort;
            }
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            // Transparent fill, so only the outline stroke is visible.
            drawingContext.DrawGeometry(Brushes.Transparent, Pen, _linearRoi);
        }
    }
}
