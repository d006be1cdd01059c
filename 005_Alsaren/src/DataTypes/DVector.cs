using System;

namespace Alsaren.DataTypes
{
    [Serializable]
    public struct DVector
    {
        // Inline the data elements for better perf in 32-bit/64-bit scenarios.        
        internal double _x;
        internal double _y;

        // Operators

        /// <summary>
        ///     VectorEqual - compares two vectors for exact equality
        /// </summary>
        public static bool operator ==(DVector vector1, DVector vector2)
        {
            // This is a numeric comparison, so a vector with a NaN component is unequal to itself
            // here, while Equals reports it equal.
            return vector1.X == vector2.X &&
                   vector1.Y == vector2.Y;
        }

        /// <summary>
        ///     VectorNotEqual
        /// </summary>
        public static bool operator !=(DVector vector1, DVector vector2)
        {
            return !(vector1 == vector2);
        }

        /// <summary>
        ///     Equals - Compares two Vectors for object equality.  In this equality
        ///     Double.NaN is equal to itself, unlike in numeric equality.
        /// </summary>
        public static bool Equals(DVector vector1, DVector vector2)
        {
            return vector1.X.Equals(vector2.X) && vector1.Y.Equals(vector2.Y);
        }

        // Equals - implements value semantics for base class object equality
        /// <summary>
        ///     Equals - compares this Vector with the passed in object.  In this equality
        ///     Double.NaN is equal to itself, unlike in numeric equality.
        /// </summary>
        public override bool Equals(object o)
        {
            if (o == null || !(o is DVector))
            {
                return false;
            }

            DVector value = (DVector)o; //  An unboxing conversion
            return Equals(this, value);
        }

        /// <summary>
        ///     Equals - compares this Vector with the passed in Vector.
        /// </summary>
        public bool Equals(DVector value)
        {
            return Equals(this, value);
        }

        /// <summary>
        ///     GetHashCode - used for hashing scheme.
        /// </summary>
        public override int GetHashCode()
        {
            // XOR is symmetric, so (1, 2) and (2, 1) share a hash code, and any vector with two
            // equal components hashes to 0.
            return (X.GetHashCode() ^ Y.GetHashCode());
        }

        /// <summary>
        ///     Parse - returns an instance converted from the provided string
        ///     Syntax: "x,y"
        ///     Delimiter: ","
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        public static DVector Parse(string source)
        {
            string[] values = source.Split(',');
            if (values.Length != 2)
            {
                throw new InvalidOperationException(string.Format("Parse {0} to DVector failed", source));
            }

            return new DVector(Convert.ToDouble(values[0]), Convert.ToDouble(values[1]));
        }

        /// <summary>
        ///     Creates a string representation of this vector.
        /// </summary>
        /// <returns>
        ///     A string representation of this vector.
        /// </returns>
        public override string ToString()
        {
            return $"{_x},{_y}";
        }


        // Constructors
        /// <summary>
        ///     Constructor which sets the vector's initial values.
        /// </summary>
        public DVector(double x, double y)
        {
            _x = x;
            _y = y;
        }

        // Written for the build: the extended video output maps a WPF vector through a visual area's DMatrix.
        public static implicit operator DVector(System.Windows.Vector vector) => new DVector(vector.X, vector.Y);


        /// <summary>
        ///     X - double.  Default value is 0.
        /// </summary>
        public double X
        {
            get => _x;
            set => _x = value;
        }

        /// <summary>
        ///     Y - double.  Default value is 0.
        /// </summary>
        public double Y
        {
            get => _y;
            set => _y = value;
        }


        // Other Methods

        /// <summary>
        ///     Length - Returns the length of this Vector
        /// </summary>
        public double Length => Math.Sqrt(X * X + Y * Y);

        /// <summary>
        ///     LengthSquared - Returns the squared length of this Vector
        /// </summary>
        public double LengthSquared => X * X + Y * Y;

        /// <summary>
        ///     Normalize - Updates this vector to be a unit vector (magnitude of 1).
        ///     Note that this vector will contain NaNs if both of its components
        ///     are zero.
        /// </summary>
        public void Normalize()
        {
            // Dividing by the larger absolute component first brings both components into the
            // range -1 to 1, so the squares in Length cannot overflow. For (3e200, 4e200) the
            // squares would be infinite; after this step the vector is (0.75, 1), Length is 1.25,
            // and the result is (0.6, 0.8). A zero vector divides by 0 here, and 0 times infinity
            // gives the NaNs noted above.
            this /= Math.Max(Math.Abs(_x), Math.Abs(_y));
            this /= Length;
        }

        /// <summary>
        ///     CrossProduct - Returns the cross product: vector1.X * vector2.Y - vector1.Y * vector2.X.
        /// </summary>
        public static double CrossProduct(DVector vector1, DVector vector2)
        {
            // This is the same formula as Determinant. It is positive when vector2 lies
            // counterclockwise of vector1 with y pointing up; (1, 0) and (0, 1) give 1.
            return vector1._x * vector2._y - vector1._y * vector2._x;
        }

        /// <summary>
        ///     Returns the angle between two vectors, in degrees.
        /// </summary>
        public static double AngleBetween(DVector vector1, DVector vector2)
        {
            // cos = (v1 . v2) / (|v1| * |v2|)
            // sin = (v1 X v2) / (|v1| * |v2|)
            // tan = sin / cos
            double sin = vector1._x * vector2._y - vector2._x * vector1._y;
            double cos = vector1._x * vector2._x + vector1._y * vector2._y;

            // Atan2 of the cross and dot products gives a signed angle between -180 and 180, so
            // argument order matters. From (1, 0) to (0, 1) is 90 and the reverse is -90. With a
            // zero vector both terms are 0 and the result is 0.
            return Math.Atan2(sin, cos) * (180 / Math.PI);
        }

        /// <summary>
        ///     Negate - Returns a vector with the same magnitude but opposite
        ///     direction.
        /// </summary>
        public static DVector operator -(DVector vector)
        {
            return new DVector(-vector._x, -vector._y);
        }

        /// <summary>
        ///     Negate - Updates this vector to have the same magnitude but opposite
        ///     direction.  Same as "this = -this".
        /// </summary>
        public void Negate()
        {
            // This changes the value in place. Called on a struct copy, such as one read from a
            // property, the change does not reach the source.
            _x = -_x;
            _y = -_y;
        }

        /// <summary>
        ///     Add - Returns the sum of the two given vectors
        /// </summary>
        /// <returns>
        ///     A new vector that is the sum of vector1 and vector2.
        /// </returns>
        /// <param name="vector1">The first vector to add.</param>
        /// <param name="vector2">The second vector to add.</param>
        public static DVector operator +(DVector vector1, DVector vector2)
        {
            return new DVector(vector1._x + vector2._x, vector1._y + vector2._y);
        }

        /// <summary>
        ///     Add - Returns the sum of the two given vectors
        /// </summary>
        /// <returns>
        ///     A new vector that is the sum of vector1 and vector2.
        /// </returns>
        /// <param name="vector1">The first vector to add.</param>
        /// <param name="vector2">The second vector to add.</param>
        public static DVector Add(DVector vector1, DVector vector2)
        {
            return new DVector(vector1._x + vector2._x, vector1._y + vector2._y);
        }

        /// <summary>
        ///     Subtract - Returns the difference between two vectors.
        /// </summary>
        /// <returns>
        ///     A new vector that is 'vector1' - 'vector2'.
        /// </returns>
        /// <param name="vector1">The vector to subtract from.</param>
        /// <param name="vector2">The vector to subtract.</param>

        public static DVector operator -(DVector vector1, DVector vector2)
        {
            return new DVector(vector1._x - vector2._x, vector1._y - vector2._y);
        }

        /// <summary>
        ///     Subtract - Returns the difference between two vectors.
        /// </summary>
        /// <returns>
        ///     A new vector that is 'vector1' - 'vector2'.
        /// </returns>
        /// <param name="vector1">The vector to subtract from.</param>
        /// <param name="vector2">The vector to subtract.</param>
        public static DVector Subtract(DVector vector1, DVector vector2)
        {
            return new DVector(vector1._x - vector2._x, vector1._y - vector2._y);
        }

        /// <summary>
        ///     AddVectorToPoint - Adds the vector to the point, returning the result
        /// </summary>
        public static DPoint operator +(DVector vector, DPoint point)
        {
            // Only vector-plus-point order is defined here, and the result is a point, not a
            // vector.
            return new DPoint(
                point._x + vector._x,
                point._y + vector._y);
        }

        /// <summary>
        ///     AddVectorToPoint - Adds the vector to the point, returning the result
        /// </summary>
        public static DPoint Add(DVector vector, DPoint point)
        {
            return new DPoint(
                point._x + vector._x,
                point._y + vector._y);
        }

        /// <summary>
        ///     VectorMultiply - Multiplies the vector by the scalar, returning the result
        /// </summary>
        public static DVector operator *(DVector vector, double scalar)
        {
            return new DVector(vector._x * scalar, vector._y * scalar);
        }

        /// <summary>
        ///     VectorMultiply - Multiplies the vector by the scalar, returning the result
        /// </summary>
        public static DVector Multiply(DVector vector, double scalar)
        {
            return new DVector(vector._x * scalar, vector._y * scalar);
        }

        /// <summary>
        ///     ScalarMultiply - Multiplies the vector by the scalar returning the result
        /// </summary>
        public static DVector operator *(double scalar, DVector vector)
        {
            return new DVector(vector._x * scalar, vector._y * scalar);
        }

        /// <summary>
        ///     ScalarMultiply - Multiplies the vector by the scalar returning the result
        /// </summary>
        public static DVector Multiply(double scalar, DVector vector)
        {
            return new DVector(vector._x * scalar, vector._y * scalar);
        }

        /// <summary>
        ///     VectorDivide - Divides the vector by the scalar, returning the result
        /// </summary>
        public static DVector operator /(DVector vector, double scalar)
        {
            // Division is done by multiplying with the reciprocal, so dividing by 0 does not
            // throw: (2, 0) / 0 gives (infinity, NaN). Results can differ from true division in
            // the last bit.
            return vector * (1.0 / scalar);
        }

        /// <summary>
        ///     VectorDivide - Divides the vector by the scalar, returning the result
        /// </summary>
        public static DVector Divide(DVector vector, double scalar)
        {
            // This uses the same reciprocal form as the operator, with the same results for a zero
            // divisor.
            return vector * (1.0 / scalar);
        }

        /// <summary>
        ///     DotProduct - Returns the dot product of the two passed in vectors.
        /// </summary>
        public static double operator *(DVector vector1, DVector vector2)
        {
            // Vector times vector yields the scalar dot product, while vector times scalar yields
            // a vector. For example, (1, 2) * (3, 4) is 11.
            return vector1._x * vector2._x + vector1._y * vector2._y;
        }

        /// <summary>
        ///     DotProduct - Returns the dot product of the two passed in vectors.
        /// </summary>
        public static double Multiply(DVector vector1, DVector vector2)
        {
            return vector1._x * vector2._x + vector1._y * vector2._y;
        }

        /// <summary>
        ///     Determinant - Returns the determinant of these two vectors
        /// </summary>
        public static double Determinant(DVector vector1, DVector vector2)
        {
            return vector1._x * vector2._y - vector1._y * vector2._x;
        }
    }
}
