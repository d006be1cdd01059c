using System.Windows;
using Alsaren.Models.Base.Functions;

namespace Alsaren.Modules.RenderModule.View.Adorners.Geometries
{
    /// <summary>
    /// One TGC slot: X is the slot's gain share, Y its depth.
    /// </summary>
    public struct TgcBarPoint
    {
        public TgcBarPoint(Point position)
            : this()
        {
            Position = position;
        }

        public Point Position { get; private set; }
    }

    /// <summary>
    /// The TGC curve as its slots from top to bottom.
    /// </summary>
    public class TgcBarGeometry : IAdornerGeometry
    {
        public TgcBarGeometry(TgcBarPoint[] points)
        {
            Points = points;
        }

        public TgcBarPoint[] Points { get; private set; }

        public TgcBarPoint this[int index]
        {
            get { return Points[index]; }
        }
    }
}
