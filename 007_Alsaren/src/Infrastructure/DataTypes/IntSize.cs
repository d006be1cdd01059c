/*
 * An integer width and height that compares by value. It has the same members as Int32Size but is
 * a distinct type.
 */
using System;

namespace Alsaren.Infrastructure.DataTypes
{
    /// <summary>
    /// A size in whole pixels. Empty is 0 x 0.
    /// </summary>
    [Serializable]
    public struct IntSize
    {
        public static readonly IntSize Empty = new IntSize();

        public IntSize(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public int Width { get; set; }

        public int Height { get; set; }

        public static bool operator ==(IntSize size1, IntSize size2)
        {
            return size1.Width == size2.Width && size1.Height == size2.Height;
        }

        public static bool operator !=(IntSize size1, IntSize size2)
        {
            return !(size1 == size2);
        }

        public override bool Equals(object o)
        {
            // Only a boxed IntSize can be equal; null gives false.
            return o is IntSize && this == (IntSize)o;
        }

        public override int GetHashCode()
        {
            // Non-negative sides below 65536 give each size its own code. For example, 3x2 gives 3
            // ^ 131072 = 131075.
            return Width ^ (Height << 16);
        }

        public override string ToString()
        {
            return Width + "x" + Height;
        }
    }
}
