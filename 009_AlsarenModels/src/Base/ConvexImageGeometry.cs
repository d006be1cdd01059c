using Alsaren.DataTypes;
using Alsaren.Enums;
using Alsaren.Models.Base;

namespace Alsaren.Models.Base
{
    /// <summary>
    /// Convex geometry.
    /// </summary>
    public struct ConvexImageGeometry
    {
        /// <summary>
        /// normal size of width and depth are: 80mm x 170mm.
        /// </summary>
        public ConvexImageGeometry(double width, double depth, double zeroRadius)
            : this()
        {
            // Width and depth are in millimetres, for example 80 and 170.
            Width = width;
            Depth = depth;
            ZeroRadius = zeroRadius;
        }

        /// <summary>
        /// Physical width of a convex probe.
        /// Unit is millimeter.
        /// </summary>
        public double Width { get; private set; }

        /// <summary>
        /// Physical depth of a convex probe.
        /// Unit is millimeter.
        /// </summary>
        public double Depth { get; private set; }

        public double ZeroRadius { get; private set; }

        /// <summary>
        /// Default null value of ConvexImageGeometry.
        /// </summary>
        public readonly static ConvexImageGeometry Empty = default(ConvexImageGeometry);

        /// <summary>
        /// Comparing operation of ConvexImageGeometry.
        /// </summary>
        /// <param name="geo"></param>
        /// <param name="other"></param>
        /// <returns></returns>
        public static bool operator ==(ConvexImageGeometry geo, ConvexImageGeometry other)
        {
            // Exact double comparison, so values from different arithmetic can differ. For
            // example, 0.1+0.2 is not equal to 0.3.
            return geo.Width == other.Width && geo.Depth == other.Depth
                && geo.ZeroRadius == other.ZeroRadius;
        }

        /// <summary>
        /// Comparing operation of ConvexImageGeometry.
        /// </summary>
        /// <param name="geo"></param>
        /// <param name="other"></param>
        /// <returns></returns>
        public static bool operator !=(ConvexImageGeometry geo, ConvexImageGeometry other)
        {
            return !(geo == other);
        }
    }
}
