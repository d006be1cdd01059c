/*
 * Builds the outline of a convex region of interest from the adorner's Geometry and clips it to
 * the visible area before drawing. On update, a VirtualSector becomes one closed polygon from its
 * corners and two point runs. A Sector becomes either a closed figure bounded by two arcs
 * (waveform type) or two open lines widened into thin strips. The result feeds the shared
 * intersect geometry `_convexRoi`, paired with the image-and-viewport area when both boundaries
 * exist, and OnRender strokes it with Pen. OnUpdate does nothing while the view is hidden, so
 * becoming visible requests a fresh update.
 */
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Alsaren.Models.Base.Functions;
using Alsaren.Modules.RenderModule.View.Adorners.Geometries;

namespace Alsaren.Modules.RenderModule.View.Adorners.Rois
{
    public class ConvexRoiView : SychroAdornerViewBase<IAdornerGeometry>
    {
        /// <summary>
        /// Reused across updates; only the operands change. In Intersect mode only the part of
        /// Geometry1 inside Geometry2 remains, and a shape intersected with itself stays whole.
        /// </summary>
        private readonly CombinedGeometry _convexRoi = new CombinedGeometry { GeometryCombineMode = GeometryCombineMode.Intersect };

        /// <summary>
        /// Gives derived views the same instance that OnRender draws.
        /// </summary>
        protected CombinedGeometry RoiGeometry
        {
            get { return _convexRoi; }
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            // OnUpdate skips work while the view is invisible, so the outline may be stale when it
            // turns visible; TryUpdate is called to rebuild it from the current Geometry.
            if (e.Property == IsVisibleProperty && IsVisible)
            {
                TryUpdate();
            }
        }

        protected override void OnUpdate()
        {
            // On this early return `_convexRoi` keeps its previous operands and base.OnUpdate is
            // not called.
            if (Geometry == null || !IsVisible)
                return;

            var roiGeometry = new StreamGeometry();
            // Starts as the raw stream geometry and is replaced only in the two-line branch, by
            // its widened outline.
            Geometry drawingRoiGeometry = roiGeometry;
            if (Geometry is VirtualSector)
            {
                var virtualRoiGeometry = (VirtualSector)Geometry;
                // A null point run becomes an empty list, so PolyLineTo still gets a valid
                // sequence and the figure reduces to straight corner-to-corner edges.
                var topFigure = virtualRoiGeometry.TopLeftToTopRight == null ? Enumerable.Empty<Point>().ToList() : virtualRoiGeometry.TopLeftToTopRight.ToList();
                var bottomFigure = virtualRoiGeometry.BottomRightToBottomLeft == null ? Enumerable.Empty<Point>().ToList() : virtualRoiGeometry.BottomRightToBottomLeft.ToList();

                using (var roiContext = roiGeometry.Open())
                {
                    // Path order is TopLeft, along the top run, to BottomRight, back along the
                    // bottom run, then to TopLeft. The figure is filled and closed, so it has area
                    // for the intersection.
                    roiContext.BeginFigure(virtualRoiGeometry.TopLeft, true, true);
                    roiContext.PolyLineTo(topFigure, true, false);
                    roiContext.LineTo(virtualRoiGeometry.BottomRight, true, true);
                    roiContext.PolyLineTo(bottomFigure, true, false);
                    roiContext.LineTo(virtualRoiGeometry.TopLeft, true, true);
                }
            }
            else
            {
                // Any geometry that is not a VirtualSector is cast to Sector; another
                // IAdornerGeometry type would throw InvalidCastException here.
                var roiGeometry2 = (Sector)Geometry;
                var isWaveformRoi = roiGeometry2.RoiType == Models.Adorners.Rois.RoiType.Waveform;
                if (isWaveformRoi)
                {
                    using (var sectorContext = roiGeometry.Open())
                    {
                        // Filled, closed figure: down the left edge, bottom arc, up the right
                        // edge, top arc back to the start. The two arcs run in opposite directions
                        // along the path, so their sweeps are opposite, and InvertDirection swaps
                        // both. With isLargeArc false, the shorter arc of the given radius is
                        // chosen.
                        sectorContext.BeginFigure(roiGeometry2.TopLeft, true, true);
                        sectorContext.LineTo(roiGeometry2.BottomLeft, true, true);
                        // Bottom arc
                        sectorContext.ArcTo(roiGeometry2.BottomRight, new Size(roiGeometry2.BottomRadius, roiGeometry2.BottomRadius),
                            0, false, (roiGeometry2.InvertDirection ? SweepDirection.Clockwise : SweepDirection.Counterclockwise), true, true);
                        sectorContext.LineTo(roiGeometry2.TopRight, true, true);
                        // Top arc
                        sectorContext.ArcTo(roiGeometry2.TopLeft, new Size(roiGeometry2.TopRadius, roiGeometry2.TopRadius),
                            0, false, (roiGeometry2.InvertDirection ? SweepDirection.Counterclockwise : SweepDirection.Clockwise), true, true);
                    }
                }
                else
                {
                    using (var sectorContext = roiGeometry.Open())
                    {
                        // Arc sector only has two max-steering lines
                        sectorContext.BeginFigure(roiGeometry2.TopLeft, true, false);
                        sectorContext.LineTo(roiGeometry2.TopRight, true, true);
                        // A second BeginFigure starts a separate open figure, so the two lines are
                        // not joined into one shape.
                        sectorContext.BeginFigure(roiGeometry2.BottomLeft, true, false);
                        sectorContext.LineTo(roiGeometry2.BottomRight, true, true);
                    }

                    // Open lines enclose no area, so intersecting them directly would leave
                    // nothing. Widening with a 0.1-thick pen turns each line into a thin filled
                    // strip that survives the intersection; the pen's brush plays no part in
                    // widening.
                    drawingRoiGeometry = roiGeometry.GetWidenedPathGeometry(new Pen(Brushes.White, 0.1));
                }
            }

            // ConvexRoi SectorRegion
            if (ImageBoundary == null || ViewPortBoundary == null)
            {
                // Without both boundaries the shape is intersected with itself, so it is drawn
                // unclipped.
                _convexRoi.Geometry1 = drawingRoiGeometry;
                _convexRoi.Geometry2 = drawingRoiGeometry;
            }
            else
            {
                // The visible area is the overlap of the image and viewport boundaries, and a new
                // combination is built on each update.
                var viewPort = new CombinedGeometry
                {
                    GeometryCombineMode = GeometryCombineMode.Intersect,
                    Geometry1 = ImageBoundary,
                    Geometry2 = ViewPortBoundary,
                };

                _convexRoi.Geometry1 = drawingRoiGeometry;
                _convexRoi.Geometry2 = viewPort;
            }

            // Called only after `_convexRoi` has been refilled, so base processing sees the new
            // outline.
            base.OnUpdate();
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            // The fill is transparent, so only the stroke of the clipped outline shows. In the
            // two-line case this outlines the thin widened strips.
            drawingContext.DrawGeometry(Brushes.Transparent, Pen, _convexRoi);
        }
    }
}
