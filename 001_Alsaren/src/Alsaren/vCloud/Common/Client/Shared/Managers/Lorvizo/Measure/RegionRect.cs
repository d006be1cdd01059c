/*
 * Describes a screen rectangle in points, together with the physical width and height it
 * represents and the unit of each axis. The per-point methods multiply the point size by the
 * viewport's edge span divided by 100, and divide the physical size by the result.
 */
using Alsaren.vCloud.Common.Vid2.Visuals;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Lorvizo.Measure
{
    public class RegionRect
    {
        private readonly double _phycalHeight;
        private readonly double _phycalWidth;

        public RegionRect(LayoutViewPort viewPort, double phycalHeight, double phycalWidth, AlsarenUnit xUnit,
            AlsarenUnit yUnit, float top, float left, float width, float height)
        {
            _phycalHeight = phycalHeight;
            _phycalWidth = phycalWidth;
            ViewPort = viewPort;
            XUnit = xUnit;
            YUnit = yUnit;
            Top = top;
            Left = left;
            Width = width;
            Height = height;
        }

        public LayoutViewPort ViewPort { get; set; }

        public AlsarenUnit XUnit { get; private set; }

        public AlsarenUnit YUnit { get; private set; }

        public float Top { get; private set; }

        public float Left { get; private set; }

        public float Width { get; private set; }

        public float Height { get; private set; }

        public double XPhysicalPerPoint()
        {
            // For example, a physical width of 40, Width 400 and a viewport from 0 to 100 give 40
            // / (400 × 100 / 100) = 0.1 per point. A viewport span of zero divides by zero.
            return _phycalWidth/(Width*(ViewPort.Right - ViewPort.Left)/100);
        }

        public double YPhysicalPerPoint()
        {
            return _phycalHeight/(Height*(ViewPort.Bottom - ViewPort.Top)/100);
        }

        /// <summary>
        /// Copies only the geometry; units, viewport and physical sizes are kept.
        /// </summary>
        public void ChangeValue(RegionRect rect)
        {
            Top = rect.Top;
            Left = rect.Left;
            Width = rect.Width;
            Height = rect.Height;
        }
    }
}
