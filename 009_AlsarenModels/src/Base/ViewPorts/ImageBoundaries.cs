/*
 * Keeps the corner points of an image boundary in one list, indexed TopLeft 0, BottomLeft 1,
 * BottomRight 2 and TopRight 3; ConvexBoundary adds Vertex at index 4. Width is taken from the top
 * edge and Height from the left edge. ToGeometry draws an axis-aligned rectangle in the base
 * class, a closed four-sided polygon in LinearBoundary, and a sector with arcs centred on Vertex
 * in ConvexBoundary. Equals and == go through the virtual EqualTo, which compares points exactly;
 * the subclass overrides also check the other object's type. AlmostEqualTo compares each
 * coordinate within a tolerance.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using Alsaren.DataTypes;
using Alsaren.Models.Base.Utilities;
using Alsaren.Utilities;
using vector2 = Alsaren.DataTypes.DPoint;
using AlgoRect = Alsaren.DataTypes.DRect;

namespace Alsaren.Models.Base.ViewPorts
{
    /// <summary>
    /// Manage the four corners of ViewPort.
    /// </summary>
    public class BoundaryBase:IImageBoundary
    {
        /// <summary>
        /// Provide the vector2 list order by
        /// <see cref="TopLeft"/>
        /// <see cref="BottomLeft"/>
        /// <see cref="BottomRight"/>
        /// <see cref="TopRight"/>
        /// <see cref="Vertex"/>
        /// </summary>
        protected readonly List<vector2> PointList;
        
        /// <summary>
        /// Retrieve or set the left-bottom point.
        /// </summary>
        public vector2 BottomLeft
        {
            get { return PointList[1]; }
            set { PointList[1] = value; }
        }

        /// <summary>
        /// Retrieve or set the right-bottom point.
        /// </summary>
        public vector2 BottomRight
        {
            get { return PointList[2]; }
            set { PointList[2] = value; }
        }

        /// <summary>
        /// Height of the image, where R stands for radial length.
        /// </summary>
        public double Height
        {
            // Height uses only the left edge and is positive when Y grows downward. For example,
            // TopLeft (0,10) and BottomLeft (0,50) give 40.
            get { return BottomLeft.Y - TopLeft.Y; }
        }

        /// <summary>
        /// Retrieve all points.
        /// </summary>
        public vector2[] Points
        {
            // ToArray returns a new array, so changing it does not move the boundary.
            get { return PointList.ToArray(); }
        }

        /// <summary>
        /// Retrieve or set the left-top point.
        /// </summary>
        public vector2 TopLeft
        {
            get { return PointList[0]; }
            set { PointList[0] = value; }
        }

        /// <summary>
        /// Retrieve or set the right-top point.
        /// </summary>
        public vector2 TopRight
        {
            get { return PointList[3]; }
            set { PointList[3] = value; }
        }

        /// <summary>
        /// Width of the image, where R stands for radial length.
        /// </summary>
        public double Width
        {
            // Width uses only the top edge. For a convex sector this is the chord between the top
            // corners.
            get { return TopRight.X - TopLeft.X; }
        }

        public virtual Geometry ToGeometry()
        {
            // BottomRight is not used, so the rectangle matches the corners only when they are
            // axis-aligned. If TopRight lies left of TopLeft, or BottomLeft lies above TopLeft,
            // the negative size makes the Rect constructor throw.
            return new RectangleGeometry(new Rect(
                TopLeft.X,
                TopLeft.Y,
                TopRight.X - TopLeft.X,
                BottomLeft.Y - TopLeft.Y));
        }

        public BoundaryBase()
        {
            // Four default points make indexes 0 to 3 valid from the start. Index 4 exists only
            // after ConvexBoundary appends it.
            PointList = new List<vector2>() {
                    new vector2(),
                    new vector2(),
                    new vector2(),
                    new vector2()};
        }


        public override bool Equals(object obj)
        {
            var other = obj as BoundaryBase;
            if (other != null)
            {
                // The result depends on this object's EqualTo override, so subclass type rules
                // apply.
                return this.EqualTo(other);
            }
            return false;
        }

        public virtual bool AlmostEqualTo(BoundaryBase other, double precision)
        {
            // Boundaries with different point counts are never almost equal, for example a
            // ConvexBoundary with five points and a LinearBoundary with four. A null other throws.
            if (PointList.Count == other.PointList.Count)
            {
                for (var i = 0; i < PointList.Count; i++)
                {
                    // A single X or Y outside the precision fails the whole comparison.
                    if (!PointList[i].X.AlmostEquals(other.PointList[i].X, precision)
                        || !PointList[i].Y.AlmostEquals(other.PointList[i].Y, precision))
                        return false;
                }
                return true;
            }
            return false;
        }

        protected virtual bool EqualTo(BoundaryBase other)
        {
            return this.TopLeft == other.TopLeft
                && this.BottomLeft == other.BottomLeft
                && this.BottomRight == other.BottomRight
                && this.TopRight == other.TopRight;
        }

        public override int GetHashCode()
        {
            // Corners that are equal under EqualTo give equal hashes, which keeps this consistent
            // with Equals.
            return TopLeft.GetHashCode() ^ BottomLeft.GetHashCode() ^ BottomRight.GetHashCode() ^ TopRight.GetHashCode();
        }

        public static bool operator ==(BoundaryBase boundary1, BoundaryBase boundary2)
        {
            // The reference check also makes two nulls equal.
            if ((object)boundary1 == (object)boundary2) return true;
            // The casts to object keep these comparisons from calling this operator again.
            if ((object)boundary1 == null || (object)boundary2 == null) return false;
            // The left operand's EqualTo decides the result.
            return boundary1.EqualTo(boundary2);
        }

        public static bool operator !=(BoundaryBase boundary1, BoundaryBase boundary2)
        {
            return !(boundary1 == boundary2);
        }

    }

    /// <summary>
    /// Manage the boundary of linear tissue.
    /// </summary>
    public class LinearBoundary : BoundaryBase
    {
        public override Geometry ToGeometry()
        {
            // Unlike the base rectangle, this polygon uses all four corners, so non-rectangular
            // quadrilaterals are drawn as they are.
            var result = new StreamGeometry();
            using (var ctx = result.Open())
            {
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
            // The other boundary must also be a LinearBoundary, so a plain BoundaryBase with the
            // same corners is not equal to it.
            return other is LinearBoundary && base.EqualTo(other);
        }
    }

    /// <summary>
    /// Manage the boundary of convex tissue.
    /// </summary>
    public class ConvexBoundary : BoundaryBase
    {
        #region implment IImageArea Members

        public vector2 Vertex
        {
            // Index 4 exists only because the constructor appends a slot for it.
            get { return PointList[4]; }
            set { PointList[4] = value; }
        }

        /// <summary>
        /// Retrieve the angle of convex image.
        /// </summary>
        public double Angle { get; }

        #endregion

        public ConvexBoundary(double angle)
        {
            Angle = angle;
            // Adds the Vertex slot after the base constructor has created the four corners.
            PointList.Add(new vector2());
        }

        public override Geometry ToGeometry()
        {
            var result = new StreamGeometry();
            // Both radii are measured from Vertex: TopLeft sets the radius of the closing arc,
            // BottomLeft the radius of the bottom arc. For example, Vertex (0,0) and TopLeft
            // (-3,4) give 5.
            var depthRadius = ((Point)TopLeft - (Point)Vertex).Length;
            var probeRadius = ((Point)BottomLeft - (Point)Vertex).Length;
            using (var ctx = result.Open())
            {
                ctx.BeginFigure(TopLeft, true, true);
                ctx.LineTo(BottomLeft, true, true);
                // The bottom edge is the short counter-clockwise arc from BottomLeft to
                // BottomRight. After the right edge, a clockwise arc returns to TopLeft and closes
                // the sector.
                ctx.ArcTo(BottomRight, new Size(probeRadius, probeRadius), 0, false, SweepDirection.Counterclockwise, true, true);
                ctx.LineTo(TopRight, true, true);
                ctx.ArcTo(TopLeft, new Size(depthRadius, depthRadius), 0, false, SweepDirection.Clockwise, true, true);
            }
            return result;
        }

        protected override bool EqualTo(BoundaryBase other)
        {
            var obj = other as ConvexBoundary;
            if (obj != null)
            {
                // Vertex must match as well as the four corners.
                return this.Vertex == obj.Vertex && base.EqualTo(other);
            }
            return false;
        }

        public override int GetHashCode()
        {
            // Vertex is included in the hash so that it stays consistent with the Vertex check in
            // EqualTo.
            return (base.GetHashCode() ^ this.Vertex.GetHashCode());
        }
    }
}
