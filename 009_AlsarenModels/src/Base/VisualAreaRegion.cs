/*
 * Holds per-direction pixel scales, physical units, a mode name and an optional origin point for a
 * display area. The first constructor sets HasPointOrigin to true with the given origin; the
 * second leaves HasPointOrigin false and PointOrigin at its default value, so readers should check
 * the flag before using the origin.
 */
using Alsaren.DataTypes;
using Alsaren.Enums;
using Alsaren.Infrastructure.Enums;

namespace Alsaren.Models.Base
{
    /// <summary>
    /// As some time for display stuff, we don't need that much precious value. This will make graphics engine faster.
    /// </summary>
    public class VisualAreaRegion
    {
        public double PixelPerX { get; set; }
        public double PixelPerY { get; set; }
        public Unit PhysicalUnitsXDirection { get; set; }
        public Unit PhysicalUnitsYDirection { get; set; }
        public string ModeName { get; set; }
        /// <summary>
        /// Setting this by hand does not touch PointOrigin; only the constructors keep the flag and
        /// the origin in step.
        /// </summary>
        public bool HasPointOrigin { get; set; }

        /// <summary>
        /// the unit is millimeter
        /// </summary>
        public DPoint PointOrigin { get; set; }

        public VisualAreaRegion(double pixelPerX, double pixelPerY, Unit physicalUnitsXDirection, Unit physicalUnitsYDirection, DPoint pointOrigin, string modeName)
        {
            PixelPerX = pixelPerX;
            PixelPerY = pixelPerY;
            PhysicalUnitsXDirection = physicalUnitsXDirection;
            PhysicalUnitsYDirection = physicalUnitsYDirection;
            HasPointOrigin = true;
            PointOrigin = pointOrigin;
            ModeName = modeName;
        }

        public VisualAreaRegion(double pixelPerX, double pixelPerY, Unit physicalUnitsXDirection, Unit physicalUnitsYDirection, string modeName)
        {
            PixelPerX = pixelPerX;
            PixelPerY = pixelPerY;
            PhysicalUnitsXDirection = physicalUnitsXDirection;
            PhysicalUnitsYDirection = physicalUnitsYDirection;
            ModeName = modeName;
        }
    }
}
