/*
 * An integer width and height that compares by value; default(Int32Size) equals Empty.
 */
using System;

namespace Alsaren.Infrastructure.DataTypes
{
    /// <summary>
    /// A size in whole pixels. Empty is 0 x 0.
    /// </summary>
    [Serializable]
    public struct Int32Size
    {
        public static readonly Int32Size Empty = new Int32Size();

        public Int32Size(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public int Width { get; set; }

        public int Height { get; set; }

        public static bool operator ==(Int32Size size1, Int32Size size2)
        {
            return size1.Width == size2.Width && size1.Height == size2.Height;
        }

        public static bool operator !=(Int32Size size1, Int32Size size2)
        {
            return !(size1 == size2);
        }

        public override bool Equals(object o)
        {
            // A boxed IntSize, or a value of any other type, is never equal.
            return o is Int32Size && this == (Int32Size)o;
        }

        public override int GetHashCode()
        {
            // Shifts Height by 16 bits so it does not overlap Width's low bits. For example,
            // 640x480 gives 640 ^ 31457280 = 31457920.
            return Width ^ (Height << 16);
        }

        public override string ToString()
        {
            // A size of 1920 by 1080 prints as 1920x1080.
            return Width + "x" + Height;
        }
    }
}
