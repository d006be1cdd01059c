/*
 * A segment given by settable integer start and end points.
 */
namespace Alsaren.DataTypes
{
    public class LineSegmentInfo
    {
        public IntPoint StartPoint { get; set; }

        public IntPoint EndPoint { get; set; }
    }
}
