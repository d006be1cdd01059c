using System;

namespace Alsaren.DataTypes
{
    /// <summary>
    /// A point in whole pixels.
    /// </summary>
    [Serializable]
    public struct IntPoint
    {
        public IntPoint(int x, int y)
        {
            X = x;
            Y = y;
        }

        public int X { get; set; }

        public int Y { get; set; }
    }
}
