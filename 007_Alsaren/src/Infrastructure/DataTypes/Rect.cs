/*
 * A mutable integer rectangle stored as left, top, right and bottom edges in sequential layout,
 * with Width and Height derived as right minus left and bottom minus top. Callers change it in
 * place through the setters, Reset, Union and Offset; because it is a struct, those changes affect
 * only the variable they are called on. Equality compares all four edges, and Empty is the
 * all-zero default value.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace Alsaren.Infrastructure.DataTypes
{
    [Serializable, StructLayout(LayoutKind.Sequential)]
    public struct IntRect
    {
        private int _left;
        private int _top;
        private int _right;
        private int _bottom;

        /// <summary>
        /// All four edges are zero, so Width and Height are 0 and IsValid returns false for it.
        /// </summary>
        public static readonly IntRect Empty = new IntRect();

        public IntRect(int left, int top, int right, int bottom)
        {
            _left = left;
            _top = top;
            _right = right;
            _bottom = bottom;
        }

        public int Left
        {
            get { return _left; }
            set { _left = value; }
        }

        public int Top
        {
            get { return _top; }
            set { _top = value; }
        }

        public int Right
        {
            get { return _right; }
            set { _right = value; }
        }

        public int Bottom
        {
            get { return _bottom; }
            set { _bottom = value; }
        }

        /// <summary>
        /// Requires a non-negative top-left corner and strictly positive width and height; for
        /// example (0,0,10,5) passes, while (0,0,0,5) fails because right must exceed left.
        /// </summary>
        public bool IsValid()
        {
            return _left >= 0 && _top >= 0 && _right > _left && _bottom > _top;
        }

        public void Reset()
        {
            _left = 0;
            _top = 0;
            _right = 0;
            _bottom = 0;
        }

        /// <summary>
        /// Grows this rectangle to the smallest box covering both; e.g. (0,0,10,10) with (5,5,20,8)
        /// gives (0,0,20,10). Starting from Empty, the origin corner stays in the result because
        /// the minimums include zero.
        /// </summary>
        public void Union(IntRect deltaRect)
        {
            _left = Math.Min(_left, deltaRect._left);
            _right = Math.Max(_right, deltaRect._right);
            _top = Math.Min(_top, deltaRect._top);
            _bottom = Math.Max(_bottom, deltaRect._bottom);
        }

        public int X
        {
            get { return _left; }
        }

        public int Y
        {
            get { return _top; }
        }

        /// <summary>
        /// True for the all-zero Empty rectangle.
        /// </summary>
        public bool IsEmpty
        {
            get { return _left == 0 && _top == 0 && _right == 0 && _bottom == 0; }
        }

        public int Width
        {
            get
            {
                // No ordering of edges is enforced, so this can be negative when Right is less
                // than Left.
                return _right - _left;
            }
        }

        public int Height
        {
            get
            {
                return _bottom - _top;
            }
        }

        public static bool operator ==(IntRect rect1, IntRect rect2)
        {
            return rect1._left == rect2._left && rect1._top == rect2._top && rect1._right == rect2._right && rect1._bottom == rect2._bottom;
        }

        public static bool operator !=(IntRect rect1, IntRect rect2)
        {
            return !(rect1 == rect2);
        }

        public override bool Equals(object obj)
        {
            return obj is IntRect && this == (IntRect)obj;
        }

        public override int GetHashCode()
        {
            // Each edge is shifted into a different byte position before XOR; high bits are
            // dropped by the shifts, so different rectangles can share a hash and are then told
            // apart by Equals.
            return _left ^ (_top << 8) ^ (_right << 16) ^ (_bottom << 24);
        }

        /// <summary>
        /// Moves every edge by the same amount, so Width and Height stay unchanged.
        /// </summary>
        public void Offset(int x, int y)
        {
            _left += x;
            _right += x;
            _top += y;
            _bottom += y;
        }
    }
}
