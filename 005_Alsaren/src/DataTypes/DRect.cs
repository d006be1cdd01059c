/*
 * Keeps a rectangle as its top-left corner and its size in doubles, and derives the edges, the two
 * corners and whether a point lies inside. The two-point constructor takes corners in any order
 * and reorders them; the four-value constructor keeps what it is given, a negative width or height
 * included. Text is "x,y,width,height" in the invariant culture, and conversion to and from the
 * WPF Rect is implicit.
 */
using System;
using System.Globalization;

namespace Alsaren.DataTypes
{
    /// <summary>
    /// A rectangle of doubles: X, Y, Width and Height, the WPF-free counterpart of Rect.
    /// </summary>
    [Serializable]
    public struct DRect
    {
        private double _x;
        private double _y;
        private double _width;
        private double _height;

        public DRect(double x, double y, double width, double height)
        {
            _x = x;
            _y = y;
            _width = width;
            _height = height;
        }

        public DRect(DPoint point1, DPoint point2)
        {
            // Corners (5,1) and (2,4) give X 2, Y 1, Width 3 and Height 3.
            _x = Math.Min(point1.X, point2.X);
            _y = Math.Min(point1.Y, point2.Y);
            _width = Math.Abs(point2.X - point1.X);
            _height = Math.Abs(point2.Y - point1.Y);
        }

        public double X { get => _x; set => _x = value; }
        public double Y { get => _y; set => _y = value; }
        public double Width { get => _width; set => _width = value; }
        public double Height { get => _height; set => _height = value; }

        public double Left => _x;
        public double Top => _y;
        /// <summary>
        /// Right and Bottom are derived, so setting Width moves Right while Left stays put.
        /// </summary>
        public double Right => _x + _width;
        public double Bottom => _y + _height;

        public DPoint TopLeft => new DPoint(Left, Top);
        public DPoint BottomRight => new DPoint(Right, Bottom);

        public bool Contains(DPoint point)
        {
            // Edges count as inside, so (X + Width, Y) is contained; with a negative width no
            // point passes both X tests.
            return point.X >= _x && point.X <= _x + _width && point.Y >= _y && point.Y <= _y + _height;
        }

        public static bool operator ==(DRect rect1, DRect rect2)
        {
            return rect1._x == rect2._x && rect1._y == rect2._y && rect1._width == rect2._width && rect1._height == rect2._height;
        }

        public static bool operator !=(DRect rect1, DRect rect2)
        {
            return !(rect1 == rect2);
        }

        public override bool Equals(object o)
        {
            return o is DRect && this == (DRect)o;
        }

        public override int GetHashCode()
        {
            return _x.GetHashCode() ^ _y.GetHashCode() ^ _width.GetHashCode() ^ _height.GetHashCode();
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0},{1},{2},{3}", _x, _y, _width, _height);
        }

        // Written for the build: the measure module (013) bounds its shapes with WPF rectangles and the
        // render models hand it DRects (PointInfo.ContainerBound).
        public static implicit operator System.Windows.Rect(DRect rect) => new System.Windows.Rect(rect._x, rect._y, rect._width, rect._height);

        public static implicit operator DRect(System.Windows.Rect rect) => new DRect(rect.X, rect.Y, rect.Width, rect.Height);
    }
}
