// Written for the build: declared nowhere in the sources. The panoramic view's adorners: the panning indicator
// (the outline of the probe's current frame within the panorama, as normalized vertex points) and the probe's
// sweep velocity with the interval of a good sweep.
using Alsaren.DataTypes;
using Alsaren.Infrastructure.Enums;
using Alsaren.Models.Base.Adorners;

namespace Alsaren.Models.AdditionalFeatures.PView
{
    public class PanningIndicator : SychroAdorner
    {
        public PanningIndicator() : base("PanningIndicator")
        {
            VertexPoints = new DPoint[0];
        }

        public DPoint[] VertexPoints { get; set; }
    }

    /// <summary>
    /// The sweep velocities between which the panorama stitches well.
    /// </summary>
    public struct VelocityInterval
    {
        public VelocityInterval(double min, double max) : this()
        {
            Min = min;
            Max = max;
        }

        public double Min { get; private set; }

        public double Max { get; private set; }
    }

    public class PViewVelocityIndicator : SychroAdorner
    {
        public PViewVelocityIndicator() : base("PViewVelocityIndicator")
        {
            Unit = Unit.cms;
        }

        public double Velocity { get; set; }

        public Unit Unit { get; set; }

        public VelocityInterval HighQualityInterval { get; set; }
    }
}
