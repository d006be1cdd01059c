/*
 * Holds two touch points and the region rectangle they belong to. The points can be replaced only
 * from inside the class, and the rectangle is fixed at construction.
 */
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Lorvizo.Measure
{
    public class AutoFillLine
    {
        public TouchPoint StartPoint { get; private set; }
        public TouchPoint EndPoint { get; private set; }
        public RegionRect Rect { get; }

        public AutoFillLine(TouchPoint startPoint, TouchPoint endPoint, RegionRect rect)
        {
            StartPoint = startPoint;
            EndPoint = endPoint;
            Rect = rect;
        }
    }
}
