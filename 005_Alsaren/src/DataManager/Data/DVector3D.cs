namespace Alsaren.DataManager.Data
{
    using System;
    using System.Text;
    using Alsaren.Infrastructure;

    /// <summary>
    ///   Directional vector of double, value type, suitable for apertures in dynamic receive.
    /// </summary>
    [Serializable]
    public struct DVector3D : IEquatable<DVector3D>
    {
        /// <summary>
        /// The x
        /// </summary>
        private double _x;

        /// <summary>
        /// The y
        /// </summary>
        private double _y;

        /// <summary>
        /// The z
        /// </summary>
        private double _z;

        /// <summary>
        /// Dim-dimensional vector
        /// </summary>
        /// <remarks>
        /// Gets the dimension of the vector.
        /// </remarks>
        private int _dim;

        /// <summary>
        /// The zero
        /// </summary>
        public static DVector3D Zero;

        /// <summary>
        /// Gets or sets the dim.
        /// </summary>
        /// <value>The dim.</value>
        public int Dim { get { return _dim; } set { _dim = value; } }

        /// <summary>
        ///   Gets or sets the x.
        /// </summary>
        /// <value> The x. </value>
        public double X { get { VerifyDimension(0); return _x; } set { VerifyDimension(0); _x = value; } }

        /// <summary>
        ///   Gets or sets the y.
        /// </summary>
        /// <value> The y. </value>
        public double Y { get { VerifyDimension(1); return _y; } set { VerifyDimension(1); _y = value; } }

        /// <summary>
        ///   Gets or sets the z.
        /// </summary>
        /// <value> The z. </value>
        public double Z { get { VerifyDimension(2); return _z; } set { VerifyDimension(2); _z = value; } }

        /// <summary>
        ///   Gets or sets the beams.
        /// </summary>
        /// <value> The beams. </value>
        public double Beams { get { VerifyDimension(1); return _y; } set { VerifyDimension(1); _y = value; } } //-V013

        /// <summary>
        ///   Gets or sets the samples.
        /// </summary>
        /// <value> The samples. </value>
        public double Samples { get { VerifyDimension(0); return _x; } set { VerifyDimension(0); _x = value; } }

        /// <summary>
        ///   Gets the angle to double x, in [-π, π]
        /// </summary>
        /// <value> The angle. </value>
        public double Angle  { get { return Math.Atan2(_y, _x); } }

        /// <summary>
        ///   Gets the length.
        /// </summary>
        /// <value> The length. </value>
        public double Length 
        { 
            get
            {
                // Dimensions outside 1 to 3, including the default 0, yield length 0.
                switch (_dim)
                {
                    case 1 :
                        return Math.Abs(_x);
                    case 2:
                        return Math.Sqrt( _x* _x + _y * _y);
                    case 3:
                        return Math.Sqrt(_x * _x + _y * _y +_z * _z);
                    default:
                        return 0;
                }
            } 
        }

        /// <summary>
        /// Indicates whether this instance and a specified object are equal.
        /// </summary>
        public bool Equals(DVector3D other)
        {
            // Vectors with different Dim never compare equal, even when every component matches.
            bool eq = _dim == other._dim;
            if (eq)
            {
                int dim = _dim;
                // Only the first Dim components are compared, with a tolerance; GetHashCode mixes
                // the exact values of those components, so nearly equal vectors can hash differently.
                if (dim >= 1)
                    eq = X.NearlyEqual(other.X);
                if (eq && dim >= 2)
                    eq = Y.NearlyEqual(other.Y);
                if (eq && dim >= 3)
                    eq = Z.NearlyEqual(other.Z);
            }
            return eq;
        }

        /// <summary>
        /// Indicates whether this instance and a specified object are equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            return obj is DVector3D && Equals((DVector3D)obj);
        }

        /// <summary>
        /// Returns the hash code for this instance.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                // Hashes only the components within Dim, as Equals compares them.
                var hashCode = _dim >= 1 ? _x.GetHashCode() : 0;
                hashCode = (hashCode * 397) ^ (_dim >= 2 ? _y.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (_dim >= 3 ? _z.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ _dim.GetHashCode();
                return hashCode;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DVector3D"/> struct.
        /// </summary>
        /// <param name="x">X.</param>
        public DVector3D(double x)
            : this()
        {
            _x = x;
            _dim = 1;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DVector3D"/> struct.
        /// </summary>
        /// <param name="x">X.</param>
        /// <param name="y">Y.</param>
        public DVector3D(double x, double y)
            : this()
        {
            _x = x;
            _y = y;
            _dim = 2;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DVector3D"/> struct.
        /// </summary>
        /// <param name="x">X.</param>
        /// <param name="y">Y.</param>
        /// <param name="z">Z.</param>
        public DVector3D(double x, double y,double z)
            :this(x,y,z,3)
        {

        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DVector3D"/> struct.
        /// </summary>
        /// <param name="x">X.</param>
        /// <param name="y">Y.</param>
        /// <param name="z">Z.</param>
        /// <param name="dim">Dim.</param>
        public DVector3D(double x, double y, double z, int dim)
            : this()
        {
            _x = x;
            _y = y;
            _z = z;
            _dim = dim;
        }

        public IVector3D To()
        {
            // Casting truncates toward zero: (2.7, -2.7) becomes (2, -2).
            return new IVector3D((int)X, (int)Y, (int)Z, _dim);
        }

        /// <summary>
        ///   Sets the value.
        /// </summary>
        /// <param name="x"> The x. </param>
        public void Set(double x)
        {
            SetAll(x, 0, 0, 1);
        }

        /// <summary>
        ///   Sets the specified x.
        /// </summary>
        /// <param name="x"> The x. </param>
        /// <param name="y"> The y. </param>
        public void Set(double x, double y)
        {
            SetAll(x, y, 0, 2);
        }

        /// <summary>
        ///   Sets the specified x.
        /// </summary>
        /// <param name="x"> The x. </param>
        /// <param name="y"> The y. </param>
        /// <param name="z"> The z. </param>
        public void Set(double x, double y, double z)
        {
            SetAll(x, y, z, 3);
        }

        /// <summary>
        /// Sets the specified vector.
        /// </summary>
        /// <param name="x">X.</param>
        /// <param name="y">Y.</param>
        /// <param name="z">Z.</param>
        /// <param name="dim">Dim.</param>
        public void Set(double x, double y, double z, int dim)
        {
            SetAll(x, y, z, dim);
        }

        private void SetAll(double x, double y, double z, int dim)
        {
            _x = x;
            _y = y;
            _z = z;
            _dim = dim;
        }

        /// <summary>
        /// Equals to.
        /// </summary>
        /// <returns>The equal to.</returns>
        /// <param name="a">The first vector.</param>
        /// <param name="b">The second vector.</param>
        public static bool operator ==(DVector3D a, DVector3D b)
        {
            return a.Equals(b);
        }

        /// <summary>
        /// Differents from.
        /// </summary>
        /// <returns>The from.</returns>
        /// <param name="a">The first vector.</param>
        /// <param name="b">The second vector.</param>
        public static bool operator !=(DVector3D a, DVector3D b)
        {
            return !(a == b);
        }

        /// <summary>
        ///   Addition this instance to another instance
        /// </summary>
        /// <param name="a"> The a. </param>
        /// <param name="b"> The b. </param>
        /// <returns> The result of the operator. </returns>
        public static DVector3D operator +(DVector3D a, DVector3D b)
        {
            // The result takes the larger Dim; the extra component of the shorter vector is
            // whatever its field holds, normally 0 from its constructor.
            return new DVector3D(a.X + b.X, a.Y + b.Y, a.Z + b.Z, Math.Max(a._dim, b._dim));
        }

        /// <summary>
        ///   Difference with the other instance
        /// </summary>
        /// <param name="a"> The a. </param>
        /// <param name="b"> The b. </param>
        /// <returns> The result of the operator. </returns>
        public static DVector3D operator -(DVector3D a, DVector3D b)
        {
            return new DVector3D(a.X - b.X, a.Y - b.Y, a.Z - b.Z, Math.Max(a._dim, b._dim));
        }

        /// <summary>
        ///   Return the area by multiplying the components
        /// </summary>
        /// <returns> Area </returns>
        public double Area()
        {
            if (_dim == 0) return 0;
            // With Dim 1, the "area" is the single component itself; the sign is kept.
            if (_dim == 1) return _x;
            if (_dim == 2) return _x * _y;
            return _x * _y * _z;
        }

        /// <summary>
        /// Verifies the dimension.
        /// </summary>
        /// <param name="i">The index.</param>
        private void VerifyDimension(int i)
        {
        }

        /// <summary>
        /// Returns a <see cref="System.String"/> that represents the current <see cref="Alsaren.DataManager.Data.DVector3D"/>.
        /// </summary>
        /// <returns>A <see cref="System.String"/> that represents the current <see cref="Alsaren.DataManager.Data.DVector3D"/>.</returns>
        public override string ToString()
        {
            var sb = new StringBuilder();
            if (_dim == 1)
                sb.AppendFormat("{0}", _x);
            else if (_dim == 2)
                sb.AppendFormat("({0},{1})", _x, _y);
            else if (_dim == 3)
                sb.AppendFormat("({0},{1},{2})", _x, _y,_z);
            else
                sb.AppendFormat("(dim={0})", _dim);
            return sb.ToString();
        }

        /// <summary>
        /// Scale the vector
        /// </summary>
        /// <returns>New vector as Vector3D.</returns>
        /// <param name="a">The vector being multiplied.</param>
        /// <param name="factor">The factor.</param>
        public static DVector3D operator *(DVector3D a, double factor)
        {
            return new DVector3D(a.X*factor,a.Y*factor,a.Z * factor,a._dim);
        }

        /// <summary>
        /// Inner product of two vector
        /// </summary>
        /// <returns>Scale value</returns>
        /// <param name="a">The first vector.</param>
        /// <param name="p">The second vector.</param>
        public static double operator *(DVector3D a, DVector3D p)
        {
            double r = 0;
            // The inner product uses the smaller Dim: (1,2)·(3,4,5) = 1*3 + 2*4 = 11, and the
            // mismatch is logged.
            var dim = (a._dim < p._dim) ? a._dim : p._dim;
            if (dim > 0)
                r += a.X * p.X;
            if (dim > 1)
                r += a.Y * p.Y;
            if (dim > 2)
                r += a.Z * p.Z;
            // A Dim of 0 on either side, such as Zero, is accepted without an error log.
            if (a._dim != p._dim && a._dim != 0 && p._dim != 0)
                Logger.WriteLineError("Wrong _dim. a._dim={0}, p._dim={1}",a._dim,p._dim );
            return r;
        }
    }
}
