/*
 * An extension helper that wraps Graphics.FromImage and applies preset quality settings for
 * drawing onto an image.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;

namespace Alsaren.vCloud.Common.Vid2.Codec
{
    internal static class BitmapUtility
    {
        /// <summary>
        /// Callers own the returned Graphics and should dispose it.
        /// </summary>
        public static Graphics GetHighQualityGraphics(this Image image)
        {
            Graphics g = Graphics.FromImage(image);
            g.SmoothingMode = SmoothingMode.HighQuality;
            g.CompositingQuality = CompositingQuality.HighQuality;
            g.InterpolationMode = InterpolationMode.Default;
            g.TextRenderingHint = TextRenderingHint.AntiAlias;
            return g;
        }
    }
}
