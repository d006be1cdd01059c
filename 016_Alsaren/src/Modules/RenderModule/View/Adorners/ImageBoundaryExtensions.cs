// Written for the build: declared nowhere in the sources. The image boundary as a WPF geometry, in the view port's
// coordinates (the tissue area clips and outlines the image with it, the needle guide and the body mark keep
// within it): a linear image is the polygon of its four corners, a convex one the sector between its two arcs
// around the probe's vertex.
using System.Windows;
using System.Windows.Media;
using Alsaren.Models.Base.ViewPorts;

namespace Alsaren.Modules.RenderModule.View.Adorners
{
    public static class ImageBoundaryExtensions
    {
        public static Geometry ToGeometry(this IImageBoundary boundary)
        {
            var convex = boundary as ConvexBoundary;
            var geometry = new StreamGeometry();
            using (var context = geometry.Open())
            {
                context.BeginFigure(boundary.TopLeft, true, true);
                if (convex == null)
                {
                    context.LineTo(boundary.TopRight, true, false);
                    context.LineTo(boundary.BottomRight, true, false);
                    context.LineTo(boundary.BottomLeft, true, false);
                }
                else
                {
                    var top = ((Point)convex.TopLeft - (Point)convex.Vertex).Length;
                    var bottom = ((Point)convex.BottomLeft - (Point)convex.Vertex).Length;
                    context.ArcTo(boundary.TopRight, new Size(top, top), 0, false, SweepDirection.Counterclockwise, true, false);
                    context.LineTo(boundary.BottomRight, true, false);
                    context.ArcTo(boundary.BottomLeft, new Size(bottom, bottom), 0, false, SweepDirection.Clockwise, true, false);
                }
            }

            geometry.Freeze();
            return geometry;
        }
    }
}
