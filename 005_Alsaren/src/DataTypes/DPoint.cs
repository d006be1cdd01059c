/*
 * Holds a point as two doubles and supplies the point side of point and vector arithmetic: point
 * plus or minus a vector gives a point, and point minus point gives the vector between them. Text
 * goes through the invariant culture both ways, so "1.5,2" reads the same on any machine and
 * ToString writes that same form back. Implicit conversions to and from the WPF Point lose
 * nothing, since both hold doubles.
 */
using System;
using System.Globalization;

namespace Alsaren.DataTypes
{
    /// <summary>
    /// A point in two dimensions, the WPF-free counterpart of DSize and DVector. Text form "x,y".
    /// </summary>
    [Serializable]
    public struct DPoint
    {
        /// <summary>
        /// Internal so that code in this assembly can read the fields directly, as this struct does
        /// with DVector's fields.
        /// </summary>
        internal double _x;
        internal double _y;

        public DPoint(double x, double y)
        {
            _x = x;
            _y = y;
        }

        public static DPoint Zero => new DPoint(0, 0);

        public double X
        {
            get => _x;
            set => _x = value;
        }

        public double Y
        {
            get => _y;
            set => _y = value;
        }

        public static DPoint Parse(string source)
        {
            // Splits on the comma alone: "3.5,-2" gives (3.5, -2), while an empty text or "1,5,2"
            // does not give two parts and throws.
            string[] values = source.Split(',');
            if (values.Length != 2)
            {
                throw new InvalidOperationException(string.Format("Parse {0} to DPoint failed", source));
            }

            return new DPoint(Convert.ToDouble(values[0], CultureInfo.InvariantCulture), Convert.ToDouble(values[1], CultureInfo.InvariantCulture));
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0},{1}", _x, _y);
        }

        public static bool operator ==(DPoint point1, DPoint point2)
        {
            // Uses ==, under which NaN never equals NaN, whereas Equals below uses double.Equals,
            // under which two NaN coordinates are equal.
            return point1._x == point2._x && point1._y == point2._y;
        }

        public static bool operator !=(DPoint point1, DPoint point2)
        {
            return !(point1 == point2);
        }

        public override bool Equals(object o)
        {
            return o is DPoint && Equals((DPoint)o);
        }

        public bool Equals(DPoint value)
        {
            return _x.Equals(value._x) && _y.Equals(value._y);
        }

        public override int GetHashCode()
        {
            return _x.GetHashCode() ^ _y.GetHashCode();
        }

        public static DPoint operator +(DPoint point, DVector vector)
        {
            return new DPoint(point._x + vector._x, point._y + vector._y);
        }

        public static DPoint operator -(DPoint point, DVector vector)
        {
            return new DPoint(point._x - vector._x, point._y - vector._y);
        }

        /// <summary>
        /// For example, (5,3) minus (2,1) gives the vector (3,2).
        /// </summary>
        public static DVector operator -(DPoint point1, DPoint point2)
        {
            return new DVector(point1._x - point2._x, point1._y - point2._y);
        }

        /// <summary>
        /// The point is read as its offset from the origin.
        /// </summary>
        public static explicit operator DVector(DPoint point)
        {
            return new DVector(point._x, point._y);
        }

        // Written for the build: the measure module (013) keeps its points as WPF points and the
        // render models hand it DPoints (PointInfo, Doppler traces, cardiac cycles).
        public static implicit operator System.Windows.Point(DPoint point) => new System.Windows.Point(point._x, point._y);

        public static implicit operator DPoint(System.Windows.Point point) => new DPoint(point.X, point.Y);
    }
}
