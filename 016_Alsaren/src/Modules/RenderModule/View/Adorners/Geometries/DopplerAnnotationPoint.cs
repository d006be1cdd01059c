using System.Windows;
using Alsaren.Models.Base.Functions;

namespace Alsaren.Modules.RenderModule.View.Adorners.Geometries
{
    /// <summary>
    /// Where a Doppler spectrum's marks go, whether the spectrum is inverted, and its angle correction in degrees.
    /// </summary>
    public class DopplerAnnotationPoint : IAdornerGeometry
    {
        public DopplerAnnotationPoint(Point position, bool invert, double angleCorrection)
        {
            Position = position;
            Invert = invert;
            AngleCorrection = angleCorrection;
        }

        public Point Position { get; private set; }

        public bool Invert { get; private set; }

        public double AngleCorrection { get; private set; }
    }
}
