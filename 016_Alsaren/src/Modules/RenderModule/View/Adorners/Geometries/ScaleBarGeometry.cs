using System.Windows;
using Alsaren.Models.Base.Functions;
using Alsaren.Modules.RenderModule.View.Adorners.ScaleBars;

namespace Alsaren.Modules.RenderModule.View.Adorners.Geometries
{
    /// <summary>
    /// One tick of a scale bar: where it is, whether it is a long tick, and its label (may be empty).
    /// </summary>
    public struct ScaleBarPoint
    {
        public ScaleBarPoint(Point position, bool isLongSplit, string description)
            : this()
        {
            Position = position;
            IsLongSplit = isLongSplit;
            Description = description;
        }

        public Point Position { get; private set; }

        public bool IsLongSplit { get; private set; }

        public string Description { get; private set; }
    }

    /// <summary>
    /// The ticks of a scale bar, its kind, and the wall-filter band of a velocity bar (a zero-length line when there is none).
    /// </summary>
    public class ScaleBarGeometry : IAdornerGeometry
    {
        public static readonly ScaleBarGeometry Empty = new ScaleBarGeometry(new ScaleBarPoint[0], ScaleBarTypeEnum.Tissue);

        public ScaleBarGeometry(ScaleBarPoint[] points, ScaleBarTypeEnum scaleBarType)
            : this(points, scaleBarType, new Line())
        {
        }

        public ScaleBarGeometry(ScaleBarPoint[] points, ScaleBarTypeEnum scaleBarType, Line wallFilterLine)
        {
            Points = points ?? new ScaleBarPoint[0];
            ScaleBarType = scaleBarType;
            WallFilterLine = wallFilterLine;
        }

        public ScaleBarPoint[] Points { get; private set; }

        public ScaleBarTypeEnum ScaleBarType { get; private set; }

        public Line WallFilterLine { get; private set; }

        public bool IsEmpty
        {
            get { return Points.Length == 0; }
        }

        public ScaleBarPoint this[int index]
        {
            get { return Points[index]; }
        }
    }
}
