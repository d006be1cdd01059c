/*
 * Immutable rectangle stored as its four edges rather than as an origin and a size, with corner
 * points derived from those edges and exact value equality. Width and Height take absolute
 * differences, so a region built from two points in reversed order still reports positive sizes.
 * The size-based constructor, by contrast, rejects negative sizes.
 */
using System;
using System.Windows;

namespace Alsaren.Models.Base.ViewPorts
{
    /// <summary>
    /// 一个矩形范围。
    /// </summary>
    public struct RectRegion
    {
        /// <summary>
        /// x
        /// </summary>
        public double Left { get; private set; }

        /// <summary>
        /// x + width
        /// </summary>
        public double Right { get; private set; }

        /// <summary>
        /// y
        /// </summary>
        public double Top { get; private set; }

        /// <summary>
        /// y + height
        /// </summary>
        public double Bottom { get; private set; }

        /// <summary>
        /// The Width property gets the width component of the Rect.
        /// </summary>
        public double Width
        {
            get
            {
                return Math.Abs(Right - Left);
            }
        }

        /// <summary>
        /// The Height property gets the height component of the Rect.
        /// </summary>
        public double Height
        {
            get
            {
                return Math.Abs(Bottom - Top);
            }
        }

        public Point TopLeft
        {
            get { return new Point(Left, Top); }
        }

        public Point TopRight
        {
            get { return new Point(Right, Top); }
        }

        public Point BottomLeft
        {
            get { return new Point(Left, Bottom); }
        }

        public Point BottomRight
        {
            get { return new Point(Right,Bottom); }
        }

        public static bool operator == (RectRegion rect1, RectRegion rect2)
        {
            // Compares all four edges with exact double equality; the static Equals and both
            // instance Equals use the same test.
            return rect1.Left == rect2.Left && rect1.Right == rect2.Right  &&
                rect1.Bottom == rect2.Bottom && rect1.Top == rect2.Top;
        }

        public static bool operator !=(RectRegion rect1, RectRegion rect2)
        {
            return !(rect1 == rect2);
        }

        public static bool Equals(RectRegion rect1, RectRegion rect2)
        {
            return rect1.Left == rect2.Left && rect1.Right == rect2.Right &&
                rect1.Bottom == rect2.Bottom && rect1.Top == rect2.Top;
        }

        public override bool Equals(object o)
        {
            // Null or a value of any other type is never equal.
            if (o == null || !(o is RectRegion))
            {
                return false;
            }
            RectRegion value = (RectRegion)o;
            return Equals(this, value);
        }

        public bool Equals(RectRegion value)
        {
            return Equals(this, value);
        }

        public override int GetHashCode()
        {
            // Combines the edge hashes with XOR, so equal regions always hash alike.
            return Left.GetHashCode() ^ Right.GetHashCode() ^
                   Top.GetHashCode() ^ Bottom.GetHashCode();
        }

        /// <summary>
        /// Returns the string representation of this rectangle.
        /// <returns>A string representation of this rectangle.</returns>
        /// </summary>
        public override string ToString()
        {
            // The numbers are formatted with the current culture.
            return string.Format("left:{0},right:{1},top:{2},bottom:{3}", Left, Right, Top, Bottom);
        }

        /// <summary>
        /// Creates a new Rect.
        /// </summary>
        public RectRegion(double x, double y, double width, double height)
            : this()
        {
            // The this() call zero-initializes the struct so that the auto-property setters may be
            // used here. A negative width or height throws ArgumentException; zero is allowed.
            if (width < 0 || height < 0)
            {
                throw new ArgumentException("Size_WidthAndHeightCannotBeNegative");
            }
            Left = x;
            Top = y;
            Right = Left + width;
            Bottom = Top + height;
        }

        public RectRegion(Point topLeft, Point bottomRight)
            : this()
        {
            // There is no ordering check: corners (5,5) and (2,1) give Left 5 and Right 2, and
            // through the absolute differences Width 3 and Height 4.
            Left = topLeft.X;
            Top = topLeft.Y;
            Right = bottomRight.X;
            Bottom = bottomRight.Y;
        }
    }
}
