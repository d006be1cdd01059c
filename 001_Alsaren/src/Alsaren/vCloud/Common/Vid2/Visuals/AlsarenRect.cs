/*
 * An immutable axis-aligned rectangle stored as four edges, with value equality over those edges.
 * It can be built from an origin plus a non-negative size, or from two corner points. Width and
 * Height are derived from the edges, and the corner properties build new points on each access.
 */
using System;

namespace Alsaren.vCloud.Common.Vid2.Visuals
{
    public class AlsarenRect
    {
        public double Left { get; }

        public double Right { get; }

        public double Top { get; }

        public double Bottom { get; }

        /// <summary>
        /// Abs keeps the size non-negative even when the corner constructor received edges out of
        /// order: corners (10,5) and (4,2) give Width 6 and Height 3.
        /// </summary>
        public double Width => Math.Abs(Right - Left);

        public double Height => Math.Abs(Bottom - Top);

        public AlsarenRect(double x, double y, double width, double height)
        {
            // Negative sizes are refused here; the corner constructor has no such check.
            if (width < 0 || height < 0)
            {
                throw new ArgumentException("width and height can not less than 0.");
            }
            Left = x;
            Top = y;
            Right = Left + width;
            Bottom = Top + height;
        }

        public AlsarenRect(AlsarenPoint topLeft, AlsarenPoint bottomRight)
        {
            Left = topLeft.X;
            Top = topLeft.Y;
            Right = bottomRight.X;
            Bottom = bottomRight.Y;
        }

        public AlsarenPoint TopLeft => new AlsarenPoint(Left, Top);

        public AlsarenPoint TopRight => new AlsarenPoint(Right, Top);

        public AlsarenPoint BottomLeft => new AlsarenPoint(Left, Bottom);

        public AlsarenPoint BottomRight => new AlsarenPoint(Right, Bottom);

        public static bool operator ==(AlsarenRect rect1, AlsarenRect rect2)
        {
            // Edges are compared as exact doubles. Both operands are dereferenced once neither is null.
            if (ReferenceEquals(rect1, rect2))
            {
                return true;
            }
            if (ReferenceEquals(rect1, null) || ReferenceEquals(rect2, null))
            {
                return false;
            }
            return (rect1.Left == rect2.Left &&
                    rect1.Right == rect2.Right &&
                    rect1.Bottom == rect2.Bottom &&
                    rect1.Top == rect2.Top);
        }

        public static bool operator !=(AlsarenRect rect1, AlsarenRect rect2)
        {
            return !(rect1 == rect2);
        }

        public static bool Equals(AlsarenRect rect1, AlsarenRect rect2)
        {
            return rect1 == rect2;
        }

        public override bool Equals(object o)
        {
            // The is test also accepts subclasses of AlsarenRect, and o == null compares
            // references because o is typed as object.
            if (o == null || !(o is AlsarenRect))
            {
                return false;
            }

            var value = (AlsarenRect)o;
            return AlsarenRect.Equals(this, value);
        }

        public bool Equals(AlsarenRect value)
        {
            return AlsarenRect.Equals(this, value);
        }

        public override int GetHashCode()
        {
            // This is a plain XOR of the four edge hashes. Equal rectangles get equal hashes, and
            // a rectangle with Left and Right swapped hashes the same too.
            var result = Left.GetHashCode() ^ Right.GetHashCode() ^ Top.GetHashCode() ^ Bottom.GetHashCode();
            return result;
        }

        public override string ToString()
        {
            return $"L:{Left},R:{Right},T:{Top},B:{Bottom}";
        }
    }
}
