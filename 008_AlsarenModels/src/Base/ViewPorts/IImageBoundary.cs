/*
 * Models an image boundary as corner points held in PointList, in the order TopLeft, BottomLeft,
 * BottomRight, TopRight, and turns them into WPF geometry. BoundaryBase draws an axis-aligned
 * rectangle, and LinearBoundary draws a closed quadrilateral with straight edges. ConvexBoundary
 * adds a fifth point, Vertex, and draws the bottom and top edges as arcs around it. Equality
 * compares the points through the virtual EqualTo, which the subclasses extend with a type check.
 */
using System.Windows;
using System.Windows.Media;

namespace Alsaren.Models.Base.ViewPorts
{
    public class BoundaryBase : IImageBoundary
    {
        /// <summary>
        /// The constructor creates exactly four points; the corner properties depend on these
        /// indices, and ConvexBoundary appends a fifth.
        /// </summary>
        protected readonly System.Collections.Generic.List<Point> PointList;

        /// <summary>
        /// Returns a new array on each call, so edits to that array do not change the boundary.
        /// </summary>
        public Point[] Points 
        {
            get { return PointList.ToArray(); }
        }

        public Point TopLeft
        {
            get
            {
                return PointList[0];
            }
            set
            {
                PointList[0] = value;
            }
        }

        public Point BottomLeft
        {
            get
            {
                return PointList[1];
            }
            set
            {
                PointList[1] = value;
            }
        }

        public Point BottomRight
        {
            get
            {
                return PointList[2];
            }
            set
            {
                PointList[2] = value;
            }
        }

        public Point TopRight
        {
            get
            {
                return PointList[3];
            }
            set
            {
                PointList[3] = value;
            }
        }

        /// <summary>
        /// Euclidean length of the top edge, so it stays correct for tilted edges; Height likewise
        /// measures the left edge.
        /// </summary>
        public double Width
        {
            get { return (TopRight - TopLeft).Length; }
        }

        public double Height
        {
            get { return (BottomLeft - TopLeft).Length; }
        }

        /// <summary>
        /// Uses only TopLeft, TopRight.X and BottomLeft.Y and ignores BottomRight. WPF's Rect
        /// constructor throws for a negative width or height, so TopRight must not lie left of
        /// TopLeft and BottomLeft must not lie above it.
        /// </summary>
        public virtual Geometry ToGeometry()
        {
            return new RectangleGeometry(new Rect(
                TopLeft.X,
                TopLeft.Y,
                TopRight.X - TopLeft.X,
                BottomLeft.Y - TopLeft.Y));
        }

        public BoundaryBase()
        {
            PointList = new System.Collections.Generic.List<Point>()
            {
                new Point(),new Point(),new Point(),new Point()
            };
        }

        public override bool Equals(object obj)
        {
            var p = obj as BoundaryBase;
            if (p != null)
            {
                return EqualTo(p);
            }
            return false;
        }

        protected virtual bool EqualTo(BoundaryBase other)
        {
            return TopLeft == other.TopLeft &&
                        BottomLeft == other.BottomLeft &&
                        BottomRight == other.BottomRight &&
                        TopRight == other.TopRight;
        }

        public override int GetHashCode()
        {
            return TopLeft.GetHashCode() ^ BottomLeft.GetHashCode()
                   ^ BottomRight.GetHashCode() ^ TopRight.GetHashCode();
        }

        /// <summary>
        /// The object casts keep the null checks from calling this operator again. Two nulls are
        /// equal through ReferenceEquals; otherwise the left operand's EqualTo decides.
        /// </summary>
        public static bool operator ==(BoundaryBase boundary1, BoundaryBase boundary2)
        {
            if (ReferenceEquals(boundary1, boundary2))
            {
                return true;
            }
            if ((object)boundary1 == null || (object)boundary2 == null)
            {
                return false;
            }
            return boundary1.EqualTo(boundary2);
        }

        public static bool operator !=(BoundaryBase boundary1, BoundaryBase boundary2)
        {
            return !(boundary1 == boundary2);
        }
    }

    public class LinearBoundary : BoundaryBase
    {
        public override Geometry ToGeometry()
        {
            var result = new StreamGeometry();
            using (var ctx = result.Open())
            {
                // A filled, closed figure that traces the corners in stored order back to TopLeft.
                ctx.BeginFigure(TopLeft, true, true);
                ctx.LineTo(BottomLeft, true, true);
                ctx.LineTo(BottomRight, true, true);
                ctx.LineTo(TopRight, true, true);
                ctx.LineTo(TopLeft, true, true);
            }
            return result;
        }

        protected override bool EqualTo(BoundaryBase other)
        {
            return other is LinearBoundary && base.EqualTo(other);
        }
    }

    public class ConvexBoundary : BoundaryBase
    {
        private const int VertexIndex = 4;

        public ConvexBoundary()
        {
            // Added at index 4, after the four corners that the base constructor created.
            PointList.Add(new Point()); // pointList[VertexIndex]            
        }

        public Point Vertex 
        { 
            get
            {
                return PointList[VertexIndex];
            }
            set
            {
                PointList[VertexIndex] = value;
            }
        }

        /// <summary>
        /// Each arc radius is a distance from Vertex. The arc from BottomLeft to BottomRight uses
        /// the BottomLeft-to-Vertex distance, and the arc closing back to TopLeft uses the
        /// TopLeft-to-Vertex distance. Both are small arcs; for example, Vertex (0,0) with
        /// BottomLeft (0,3) gives an arc of radius 3.
        /// </summary>
        public override Geometry ToGeometry()
        {
            var result = new StreamGeometry();
            var depthRadius = (TopLeft - Vertex).Length;
            var probeRadius = (BottomLeft - Vertex).Length;
            using (var ctx = result.Open())
            {
                ctx.BeginFigure(TopLeft, true, true);
                ctx.LineTo(BottomLeft, true, true);
                ctx.ArcTo(BottomRight, new Size(probeRadius, probeRadius), 0, false, SweepDirection.Counterclockwise, true, true);
                ctx.LineTo(TopRight, true, true);
                ctx.ArcTo(TopLeft, new Size(depthRadius, depthRadius), 0, false, SweepDirection.Clockwise, true, true);
            }
            return result;
        }

        protected override bool EqualTo(BoundaryBase other)
        {
            var o = other as ConvexBoundary;
            if (o != null)
            {
                // Also requires the other boundary to be a ConvexBoundary with the same Vertex.
                return Vertex == o.Vertex &&
                    base.EqualTo(other);
            }
            return false;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode() ^ Vertex.GetHashCode();
        }
    }
}
