using System;
using System.Windows;

namespace Alsaren.Modules.RenderModule.View.Adorners.Geometries
{
    /// <summary>
    /// Plane geometry on the adorner geometries.
    /// </summary>
    public static class SpatialRelations
    {
        public static double Length(Line line)
        {
            return (line.EndPoint - line.StartPoint).Length;
        }

        /// <summary>
        /// A line across the line from lineStart to lineEnd, square to it: it starts startLength from startCenter on one
        /// side and ends endLength from endCenter on the other.
        /// </summary>
        public static Line GetPerpendicularLine(Point lineStart, Point lineEnd, Point startCenter, double startLength,
            Point endCenter, double endLength)
        {
            var normal = Normal(lineStart, lineEnd);
            return new Line(startCenter + normal * startLength, endCenter - normal * endLength);
        }

        /// <summary>
        /// A line of the given length across the line from lineStart to lineEnd, square to it, running from startCenter's
        /// side to endCenter's (half the length on each).
        /// </summary>
        public static Line GetPerpendicularLine(Point lineStart, Point lineEnd, Point startCenter, Point endCenter, double length)
        {
            return GetPerpendicularLine(lineStart, lineEnd, startCenter, length / 2, endCenter, length / 2);
        }

        /// <summary>
        /// As above, but turned from the line's own direction by angle degrees instead of square to it (270 is square).
        /// </summary>
        public static Line GetPerpendicularLine(Point lineStart, Point lineEnd, Point startCenter, Point endCenter, double length,
            double angle)
        {
            var direction = lineEnd - lineStart;
            if (direction.Length > 0) direction.Normalize();
            var radians = angle * Math.PI / 180;
            var turned = new Vector(direction.X * Math.Cos(radians) - direction.Y * Math.Sin(radians),
                direction.X * Math.Sin(radians) + direction.Y * Math.Cos(radians));
            return new Line(startCenter + turned * (length / 2), endCenter - turned * (length / 2));
        }

        /// <summary>
        /// The line through point at angle degrees (the x axis turned as a WPF rotation turns it, as the measure module's
        /// rays are), cut to the width by height area: it runs from edge to edge. A point whose line misses the area gives
        /// the point alone.
        /// </summary>
        public static void GetInterSectionLine(Point point, double angle, double width, double height, out Line line)
        {
            var radians = angle * Math.PI / 180;
            var direction = new Vector(Math.Cos(radians), Math.Sin(radians));
            double from = double.NegativeInfinity, to = double.PositiveInfinity;
            if (!Clip(point.X, direction.X, width, ref from, ref to) || !Clip(point.Y, direction.Y, height, ref from, ref to)
                || from > to)
            {
                line = new Line(point, point);
                return;
            }
            line = new Line(point + direction * from, point + direction * to);
        }

        // Narrows [from, to] to the steps along direction that keep the coordinate within 0..size.
        private static bool Clip(double start, double direction, double size, ref double from, ref double to)
        {
            if (Math.Abs(direction) < 1e-9) return start >= 0 && start <= size;
            double t1 = -start / direction, t2 = (size - start) / direction;
            from = Math.Max(from, Math.Min(t1, t2));
            to = Math.Min(to, Math.Max(t1, t2));
            return true;
        }

        private static Vector Normal(Point lineStart, Point lineEnd)
        {
            var direction = lineEnd - lineStart;
            if (direction.Length > 0) direction.Normalize();
            return new Vector(-direction.Y, direction.X);
        }
    }
}
