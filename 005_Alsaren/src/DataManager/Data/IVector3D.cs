namespace Alsaren.DataManager.Data
{
    using System;

    /// <summary>
    ///   IVector3D, value type, suitable for apertures in dynamic receive.
    /// </summary>
    [Serializable]
    public struct IVector3D : IEquatable<IVector3D>
    {
        /// <summary>
        /// Never read within this struct.
        /// </summary>
        private static int TRACE_LIMIT;

        /// <summary>
        /// The _x
        /// </summary>
        private int _x;
        /// <summary>
        /// The _y
        /// </summary>
        private int _y;
        /// <summary>
        /// The _z
        /// </summary>
        private int _z;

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
        public static IVector3D Zero;

        /// <summary>
        /// Gets or sets the dim.
        /// </summary>
        /// <value>The dim.</value>
        public int Dim { get { return _dim; } set { _dim = value; } }

        /// <summary>
        ///   Gets or sets the x.
        /// </summary>
        /// <value> The x. </value>
        public int X { get { VerifyDimension(0); return _x; } set { VerifyDimension(0); _x = value; } }

        /// <summary>
        ///   Gets or sets the y.
        /// </summary>
        /// <value> The y. </value>
        public int Y { get { VerifyDimension(1); return _y; } set { VerifyDimension(1); _y = value; } }

        /// <summary>
        ///   Gets or sets the z.
        /// </summary>
        /// <value> The z. </value>
        public int Z { get { VerifyDimension(2); return _z; } set { VerifyDimension(2); _z = value; } }

        /// <summary>
        ///   Gets or sets the samples at x index.
        /// </summary>
        /// <value> The samples. </value>
        public int Samples
        {
            get
            {
                VerifyDimension(0);
                return _x;
            }
            set
            {
                VerifyDimension(0);
                _x = value;
            }
        }
        /// <summary>
        /// Gets or sets the beams at y index.
        /// </summary>
        /// <value>The beams.</value>
        public int Beams { get { VerifyDimension(1); return _y; } set { VerifyDimension(1); _y = value; } }
        /// <summary>
        /// Goes through Z rather than _z; both forward to the same field.
        /// </summary>
        public int Planes { get { VerifyDimension(2); return Z; } set { VerifyDimension(2);Z= value; } }
        /// <summary>
        ///   Gets the angle.
        /// </summary>
        /// <value> The angle. </value>
        public double Angle  { get { return Math.Atan2(_y, _x); } }

        /// <summary>
        ///   Gets the length.
        /// </summary>
        /// <value> The length. </value>
        public int Length
        {
            get
            {
                double length = 0;
                if (_dim==1) 
                {
                    length = Math.Abs(_x);
                }
                if (_dim==2)
                {
                    // The sums are computed in int and can overflow for components above about
                    // 46,340 before the square root is taken.
                    length = Math.Sqrt(_x * _x + _y * _y);
                }
                if (_dim==3)
                {
                    length = Math.Sqrt(_x * _x + _y * _y + _z * _z);
                }
                // Truncated to int: for (3,4,1) the length is sqrt(26) ≈ 5.099, which gives 5.
                return (int)length;
            }
        }

        #region Equals auto-generated members

        /// <summary>
        /// Indicates whether this instance and a specified object are equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            return obj is IVector3D && Equals((IVector3D)obj);
        }

        /// <summary>
        /// Returns the hash code for this instance.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                // Hashes only the components within Dim, as Equals compares them.
                var hashCode = _dim >= 1 ? _x : 0;
                hashCode = (hashCode * 397) ^ (_dim >= 2 ? _y : 0);
                hashCode = (hashCode * 397) ^ (_dim >= 3 ? _z : 0);
                hashCode = (hashCode * 397) ^ _dim;
                return hashCode;
            }
        }

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="IVector3D"/> struct.
        /// </summary>
        /// <param name="x">X.</param>
        public IVector3D(int x)
            : this()
        {
            SetAll(x, 0, 0, 1);
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="IVector3D"/> struct.
        /// </summary>
        /// <param name="x">X.</param>
        /// <param name="y">Y.</param>
        public IVector3D(int x, int y)
            : this()
        {
            SetAll(x, y, 0, 2);
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="IVector3D"/> struct.
        /// </summary>
        /// <param name="x">X.</param>
        /// <param name="y">Y.</param>
        /// <param name="z">Z.</param>
        public IVector3D(int x, int y, int z)
            : this()
        {
            SetAll(x, y, z, 3);
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="IVector3D"/> struct.
        /// </summary>
        /// <param name="x">X.</param>
        /// <param name="y">Y.</param>
        /// <param name="z">Z.</param>
        /// <param name="dim">Dim.</param>
        public IVector3D(int x, int y, int z, int dim)
            : this()
        {
            SetAll(x, y, z, dim);
        }

        /// <summary>
        /// Verifies the dimension.
        /// </summary>
        /// <param name="i">The index.</param>
        private void VerifyDimension(int i)
        {
        }

        /// <summary>
        /// Equals to.
        /// </summary>
        /// <returns>The equal to.</returns>
        /// <param name="a">The first vector.</param>
        /// <param name="b">The second vector.</param>
        public static bool operator ==(IVector3D a, IVector3D b)
        {
            return a.Equals(b);
        }
        /// <summary>
        ///   Addition this instance to another instance
        /// </summary>
        /// <param name="a"> The a. </param>
        /// <param name="b"> The b. </param>
        /// <returns> The result of the operator. </returns>
        public static IVector3D operator +(IVector3D a, IVector3D b)
        {
            return new IVector3D(a.X + b.X, a.Y + b.Y, a.Z + b.Z, Math.Max(a._dim, b._dim));
        }

        /// <summary>
        ///   Difference with the other instance
        /// </summary>
        /// <param name="a"> The a</param>
        /// <param name="b"> The b</param>
        /// <returns> The result of the operator.</returns>
        public static IVector3D operator -(IVector3D a, IVector3D b)
        {
            return new IVector3D(a.X - b.X, a.Y - b.Y, a.Z - b.Z, Math.Max(a._dim, b._dim));
        }

        public static bool operator !=(IVector3D a, IVector3D b)
        {
            return !(a == b);  
        }

        public bool Equals(IVector3D b)
        {
            // Unlike DVector3D, the components are compared exactly.
            var eq = _dim == b._dim;
            if (eq && _dim >= 1)
                eq = _x == b._x;
            if (eq && _dim >= 2)
                eq = eq && _y == b._y;
            if (eq && _dim >= 3)
                eq = eq && _z == b._z;
            return eq;
        }

        /// <summary>
        ///   Return the Area by multiplying the components
        /// </summary>
        /// <returns> Area </returns>
        public int Area()
        {
            if (_dim == 0) return 0;
            if (_dim == 1) return _x;
            if (_dim == 2) return _x * _y;
            // The product is unchecked int and wraps on overflow, for example with 2000*2000*1000.
            return _x * _y * _z;
        }

        /// <summary>
        /// Sets the value.
        /// </summary>
        /// <param name="x">X.</param>
        public void Set(int x)
        {
            SetAll(x, 0,0,1);
        }

        /// <summary>
        /// Sets the specified x.
        /// </summary>
        /// <param name="x">X.</param>
        /// <param name="y">Y.</param>
        public void Set(int x, int y)
        {
            SetAll(x, y, 0, 2);
        }

        /// <summary>
        /// Sets the specified x.
        /// </summary>
        /// <param name="x">X.</param>
        /// <param name="y">Y.</param>
        /// <param name="z">Z.</param>
        public void Set(int x, int y, int z)
        {
            SetAll(x, y, z, 3);
        }

        public void Set(int x, int y, int z, int dim)
        {
            SetAll(x, y, z, dim);
        }

        /// <summary>
        /// To the specified value with dimension.
        /// </summary>
        public DVector3D To()
        {
            return new DVector3D(X, Y, Z, _dim);
        }

        private void SetAll(int x, int y, int z, int dim)
        {
            _x = x;
            _y = y;
            _z = z;
            _dim = dim;
        }

        /// <summary>
        /// Returns a <see cref="System.String"/> that represents the current <see cref="Alsaren.DataManager.Data.IVector3D"/>.
        /// </summary>
        /// <returns>A <see cref="System.String"/> that represents the current <see cref="Alsaren.DataManager.Data.IVector3D"/>.</returns>
        public override string ToString()
        {
            var sb = new System.Text.StringBuilder();
            if (_dim == 1)
                sb.AppendFormat("{0}", _x);
            else if (_dim == 2)
                sb.AppendFormat("({0},{1})", _x, _y);
            else if (_dim == 3)
                sb.AppendFormat("({0},{1},{2})", _x, _y, _z);
            else
                sb.AppendFormat("(dim={0})", _dim);
            return sb.ToString();
        }
    }
}
