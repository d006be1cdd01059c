/*
 * A crop flag plus left, right, top and bottom float edges.
 */
using Alsaren.Infrastructure.DataTypes;

namespace Alsaren.DataTypes;

public struct InterestRegion
{
    public bool imageCrop;
    public float left;
    public float right;
    public float top;
    public float bottom;
}
