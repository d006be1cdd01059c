/*
 * An immutable 2D point with value equality on X and Y. The == and != operators route through
 * object.Equals, which handles nulls before calling the overridden Equals.
 */
namespace Alsaren.vCloud.Common.Vid2.Visuals
{
    public class AlsarenPoint
    {
        public double X { get; }

        public double Y { get; }

        public AlsarenPoint(double x, double y)
        {
            X = x;
            Y = y;
        }

        public override string ToString()
        {
            return $"X:{X},Y:{Y}";
        }

        protected bool Equals(AlsarenPoint other)
        {
            // double.Equals treats NaN as equal to NaN, unlike the == operator on doubles, so a
            // point holding NaN still equals itself.
            return X.Equals(other.X) && Y.Equals(other.Y);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // The exact type check means a subclass instance never equals a plain AlsarenPoint
            // with the same X and Y.
            if (obj.GetType() != this.GetType()) return false;
            return Equals((AlsarenPoint)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Multiplying by 397 before the XOR makes points with swapped coordinates, such as
                // (1,2) and (2,1), hash differently in general.
                return (X.GetHashCode() * 397) ^ Y.GetHashCode();
            }
        }

        public static bool operator ==(AlsarenPoint left, AlsarenPoint right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(AlsarenPoint left, AlsarenPoint right)
        {
            return !Equals(left, right);
        }
    }
}
