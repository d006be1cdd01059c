/*
 * Maps a scaled touch point into region coordinates: the coordinate times the region's width or
 * height, divided by the point's Scale, plus the region's left or top edge.
 */
namespace Alsaren.vCloud.Common.Client.Shared.Managers.Lorvizo.Measure
{
    public static class TouchPointExtention
    {
        public static float GetRealX(this TouchPoint scalePoint, RegionRect rect)
        {
            return scalePoint.X * rect.Width / scalePoint.Scale + rect.Left;
        }

        public static float GetRealY(this TouchPoint scalePoint, RegionRect rect)
        {
            return scalePoint.Y * rect.Height / scalePoint.Scale + rect.Top;
        }
    }
}
