/*
 * Value type holding four integer edge widths that are compared side by side.
 */
using System;

namespace Alsaren.Models.Base.Utilities
{
    public struct Int32Thickness : IEquatable<Int32Thickness>
    {
        #region Data Members

        /// <summary>
        /// Default instance with all four sides set to zero.
        /// </summary>
        public static readonly Int32Thickness Empty = new Int32Thickness();

        #endregion

        #region Public accessor

        public int Top { get; set; }

        public int Left { get; set; }

        public int Right { get; set; }

        public int Bottom { get; set; }
        #endregion

        #region Operator

        public static bool operator !=(Int32Thickness t1, Int32Thickness t2)
        {
            return !(t1 == t2);
        }

        public static bool operator ==(Int32Thickness t1, Int32Thickness t2)
        {
            // Two thicknesses are equal only when all four sides match.
            return (t1.Left == t2.Left)
                   && ((t1.Top == t2.Top)
                       && ((t1.Right == t2.Right) && (t1.Bottom == t2.Bottom)));
        }

        #endregion
        #region IEquatable implement
        public override bool Equals(object obj)
        {
            if (obj is Int32Thickness)
            {
                Int32Thickness thickness = (Int32Thickness)obj;
                return this == thickness;
            }
            return false;
        }

        public bool Equals(Int32Thickness thickness)
        {
            return this == thickness;
        }

        public override int GetHashCode()
        {
            // XOR of the four sides, so equal thicknesses always hash alike; for Left 1, Top 2 and
            // the other sides 0, the result is 3.
            return (Left.GetHashCode() ^ Top.GetHashCode())
                    ^ (Right.GetHashCode() ^ Bottom.GetHashCode());
        }

        public override string ToString()
        {
            // Prints the sides in the order Left, Right, Top, Bottom, which differs from the order
            // of the properties.
            return string.Format("Left:{0}, Right:{1}, Top:{2}, Bottom:{3}.", Left, Right, Top, Bottom);
        }
        #endregion
    }
}
