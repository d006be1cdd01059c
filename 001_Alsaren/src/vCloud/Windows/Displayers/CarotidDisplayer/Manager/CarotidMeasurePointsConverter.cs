using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Alsaren.Infrastructure.DataTypes;
using Alsaren.vCloud.Common.Client.Shared.Managers.Carotid.CarotidMeasure.Data;

namespace vCloud.Windows.Displayers.CarotidDisplayer.Manager
{
    /// <summary>
    /// Written for the build (declared nowhere; the intima, IMT-range and plaque shapes call it): the pixels the
    /// detection found on the measure bitmap, as points of the canvas where the bitmap is shown in regionRect.
    /// </summary>
    public static class CarotidMeasurePointsConverter
    {
        public static List<MeasureCarotidPoint> ConvertPointsIntimaToCanvas(IEnumerable<Point> points, IntRect regionRect,
            int bitmapWidth, int bitmapHeight)
        {
            var scaleX = (double)regionRect.Width / bitmapWidth;
            var scaleY = (double)regionRect.Height / bitmapHeight;
            return points.Select(p => new MeasureCarotidPoint(regionRect.Left + p.X * scaleX, regionRect.Top + p.Y * scaleY)).ToList();
        }
    }
}
