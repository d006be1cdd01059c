using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Alsaren.Models.Base.Functions;

namespace Alsaren.Modules.RenderModule.View.Adorners.Geometries
{
    /// <summary>
    /// A list of points in image coordinates (a centre line's ticks, a biopsy guide, a curve).
    /// </summary>
    public class PointCollection : IAdornerGeometry
    {
        public PointCollection(IEnumerable<Point> points)
        {
            Points = points == null ? new Point[0] : points.ToArray();
        }

        public Point[] Points { get; private set; }

        public Point this[int index]
        {
            get { return Points[index]; }
        }
    }
}
