using System.Windows;
using Alsaren.Models.Base.Functions;

namespace Alsaren.Modules.RenderModule.View.Adorners.Geometries
{
    /// <summary>
    /// A line segment in image coordinates, handed from an adorner view model to its view.
    /// </summary>
    public struct Line : IAdornerGeometry
    {
        public Line(Point startPoint, Point endPoint)
            : this()
        {
            StartPoint = startPoint;
            EndPoint = endPoint;
        }

        public Point StartPoint { get; private set; }

        public Point EndPoint { get; private set; }
    }
}
