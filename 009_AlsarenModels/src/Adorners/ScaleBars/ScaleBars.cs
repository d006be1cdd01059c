// Written for the build: declared nowhere in the sources. The scale bars the render module's adorner views draw
// beside an image (the depth ruler of a tissue area, the depth, velocity and time rulers of a time-motion area),
// with only the members those view models call. Each ruler runs along the view port's region, in its units.
using System.Windows;
using Alsaren.Infrastructure.Enums;
using Alsaren.Models.Base.Adorners;
using Alsaren.Models.Base.ViewPorts;

namespace Alsaren.Models.Adorners.ScaleBars
{
    /// <summary>
    /// A ruler's two ends and the unit of its values.
    /// </summary>
    public class ScaleBarProfile
    {
        public ScaleBarProfile(Point startPoint, Point endPoint, Unit unit)
        {
            StartPoint = startPoint;
            EndPoint = endPoint;
            Unit = unit;
        }

        public Point StartPoint { get; private set; }

        public Point EndPoint { get; private set; }

        public Unit Unit { get; private set; }
    }

    /// <summary>
    /// The velocity ruler and the wall filter's velocity, shown as a band around the base line.
    /// </summary>
    public class VelocityScaleBarProfile
    {
        public VelocityScaleBarProfile(ScaleBarProfile scale, double wallFilterVelocity)
        {
            Scale = scale;
            WallFilterVelocity = wallFilterVelocity;
        }

        public ScaleBarProfile Scale { get; private set; }

        public double WallFilterVelocity { get; private set; }
    }

    public abstract class ScaleBar : SychroAdorner
    {
        protected ScaleBar(string name) : base(name)
        {
        }

        /// <summary>
        /// The vertical ruler: from the top of the region to its bottom, at its left edge.
        /// </summary>
        protected static ScaleBarProfile VerticalProfile(IViewPort viewPort)
        {
            var region = viewPort.Region;
            return new ScaleBarProfile(new Point(region.Left, region.Top), new Point(region.Left, region.Bottom), viewPort.YUnit);
        }
    }

    public class TissueScaleBar : ScaleBar
    {
        public TissueScaleBar() : base("TissueScaleBar")
        {
        }

        public ScaleBarProfile GenerateProfile(IViewPort viewPort)
        {
            return VerticalProfile(viewPort);
        }
    }

    public class TimeMotionTissueScaleBar : ScaleBar
    {
        public TimeMotionTissueScaleBar() : base("TimeMotionTissueScaleBar")
        {
        }

        public ScaleBarProfile GenerateProfile(TimeMotionViewPort viewPort)
        {
            return VerticalProfile(viewPort);
        }
    }

    public class TimeMotionVelocityScaleBar : ScaleBar
    {
        public TimeMotionVelocityScaleBar() : base("TimeMotionVelocityScaleBar")
        {
        }

        /// <summary>
        /// The wall filter's velocity (0: no band).
        /// </summary>
        public double WallFilterVelocity { get; set; }

        public VelocityScaleBarProfile GenerateProfile(TimeMotionViewPort viewPort)
        {
            return new VelocityScaleBarProfile(VerticalProfile(viewPort), WallFilterVelocity);
        }
    }

    public class TimeMotionTimeScaleBar : ScaleBar
    {
        public TimeMotionTimeScaleBar() : base("TimeMotionTimeScaleBar")
        {
        }

        /// <summary>
        /// The time ruler: along the bottom of the region, from its left to its right.
        /// </summary>
        public ScaleBarProfile GenerateProfile(TimeMotionViewPort viewPort)
        {
            var region = viewPort.Region;
            return new ScaleBarProfile(new Point(region.Left, region.Bottom), new Point(region.Right, region.Bottom), viewPort.XUnit);
        }
    }

    /// <summary>
    /// The spectrum's base line: zero velocity across the time axis.
    /// </summary>
    public class BaseLine : ScaleBar
    {
        public BaseLine() : base("BaseLine")
        {
        }

        public Point[] GenerateProfile(TimeMotionViewPort viewPort)
        {
            var region = viewPort.Region;
            return new[] { new Point(region.Left, 0), new Point(region.Right, 0) };
        }
    }

    /// <summary>
    /// Where the Doppler annotation (invert, angle correction) stands and whether the spectrum is inverted.
    /// </summary>
    public class DopplerAnnotationMark : ScaleBar
    {
        public class Mark
        {
            public Mark(Point position, bool invert)
            {
                Position = position;
                Invert = invert;
            }

            public Point Position { get; private set; }

            public bool Invert { get; private set; }
        }

        public DopplerAnnotationMark() : base("DopplerAnnotationMark")
        {
        }

        public bool Invert { get; set; }

        public double AngleCorrection { get; set; }

        /// <summary>
        /// The mark sits at the base line, at the left edge of the region.
        /// </summary>
        public Mark GenerateViewPortSensitiveMark(TimeMotionViewPort viewPort)
        {
            return new Mark(new Point(viewPort.Region.Left, 0), Invert);
        }
    }
}

namespace Alsaren.Models.Adorners.ScaleBars
{
    using Alsaren.Models.Base.Visuals;

    /// <summary>
    /// The product's logo mark on an image: its size, placed at the top right corner of the visual's region
    /// (no size: not shown).
    /// </summary>
    public class LogoMark : SychroAdorner
    {
        public LogoMark() : base("LogoMark")
        {
        }

        public Size Size { get; set; }

        public Rect UpdateLocation(IViewPort viewPort, IVisual visual)
        {
            if (visual == null || Size.IsEmpty || Size.Width <= 0 || Size.Height <= 0)
            {
                return Rect.Empty;
            }

            var region = visual.Region;
            return new Rect(new Point(region.Right - Size.Width, region.Top), Size);
        }
    }
}
