using System;

namespace Alsaren.DataTypes
{
    [Serializable]
    public struct DSize
    {
        // Inline the width/height data elements for better perf in 32-bit/64-bit scenarios.
        internal double _width;
        internal double _height;

        /// <summary>
        /// Set once by the static constructor. As DSize is a struct, each read of Empty hands out a
        /// copy.
        /// </summary>
        private static readonly DSize s_empty;

        static DSize()
        {
            s_empty = CreateEmptySize();
        }

        /// <summary>
        ///     Compares two Size instances for exact equality.
        ///     Note that double values can acquire error when operated upon, such that
        ///     an exact comparison between two values which are logically equal may fail.
        ///     Furthermore, using equality operators with Double is discouraged because
        ///     of potential unbox-time data loss on some compilers.
        ///     Therefore, use of the AreClose methods for Double representations
        ///     is highly recommended.
        /// </summary>
        /// <returns>
        ///     true if the two Size instances are exactly equal, false otherwise.
        ///     If any one of the sizes is Empty, the comparison result is true
        ///     only if the subsequent one is also an Empty size.
        /// </returns>
        /// <param name="size1">The first Size to compare.</param>
        /// <param name="size2">The second Size to compare.</param>
        public static bool operator ==(DSize size1, DSize size2)
        {
            // This is an exact double comparison. Empty equals Empty because negative infinity
            // equals itself, but a NaN component makes a size unequal even to itself.
            return size1.Width == size2.Width &&
                   size1.Height == size2.Height;
        }

        /// <summary>
        ///     Compares two Size instances for exact inequality.
        ///     Note that double values can acquire error when operated upon, such that
        ///     an exact comparison between two values which are logically equal may fail.
        ///     Furthermore, using equality operators with Double is discouraged because
        ///     of potential unbox-time data loss on some compilers.
        ///     Therefore, use of the AreClose methods for Double representations
        ///     is highly recommended.
        /// </summary>
        /// <returns>
        ///     true if the two Size instances are exactly unequal, false otherwise.
        ///     If either one of the sizes is Empty, the comparison result is false
        ///     unless the subsequent one is also an Empty size.
        /// </returns>
        /// <param name="size1">The first Size to compare.</param>
        /// <param name="size2">The second Size to compare.</param>
        public static bool operator !=(DSize size1, DSize size2)
        {
            return !(size1 == size2);
        }
        // Equals - static methods
        /// <summary>
        ///     Returns true if size1 and size2 are equal; false otherwise.
        /// </summary>
        /// <param name="size1">The first Size to compare.</param>
        /// <param name="size2">The second Size to compare.</param>
        public static bool Equals(DSize size1, DSize size2)
        {
            // A non-empty size always has a non-negative width, so it never matches Empty's
            // negative-infinity width below. Double.Equals treats NaN as equal to NaN, unlike the
            // == operator.
            if (size1.IsEmpty)
            {
                // size1 is Empty, so only return true if size2 is also empty
                return size2.IsEmpty;
            }
            else if (size1.Width.Equals(size2.Width))
            {
                // size1 isn't empty. Only try comparing width and height only if size2 isn't empty
                return size1.Height.Equals(size2.Height);
            }

            return false;
        }
        // Equals - instance methods

        /// <summary>
        ///     Compares this Size against the passed object. For this to return true,
        ///     the object must be an instance of Size and its components
        ///     must match Size's. <see cref="M:System.Double.Equals(System.Double)" />
        /// </summary>
        /// <returns>
        ///     Whether or not the passed object is a Size and matches this Size.
        /// </returns>
        /// <param name="o">The object to compare against.</param>
        public override bool Equals(object o)
        {
            // Only a boxed DSize can match; its unboxed copy goes through the same Empty-aware
            // comparison as the static Equals.
            if (o == null || !(o is DSize))
            {
                return false;
            }

            DSize s = (DSize)o;
            return Equals(this, s);
        }

        /// <summary>
        ///     Compares this Size against the passed Size.
        /// </summary>
        public bool Equals(DSize value)
        {
            return Equals(this, value);
        }

        /// <summary>
        ///     Returns the hash code for this Size. The Empty size hashes to 0.
        /// </summary>
        public override int GetHashCode()
        {
            if (IsEmpty)
            {
                return 0;
            }
            // XOR is symmetric, so 2 by 3 and 3 by 2 share a hash code, and any size with equal
            // sides hashes to 0, like Empty.
            return (Width.GetHashCode() ^
                   Height.GetHashCode());
        }

        /// <summary>
        ///     Parse - returns an instance converted from the provided string
        ///     Syntax: "width,height" or "Empty"
        /// </summary>
        /// <param name="source">string with size data</param>
        public static DSize Parse(string source)
        {
            DSize value;

            if (source == "Empty")
            {
                value = Empty;
            }
            else
            {
                string[] values = source.Split(',');
                if (values.Length != 2)
                {
                    throw new InvalidOperationException(string.Format("{0} can not be parsed to DSize", source));
                }
                value = new DSize(Convert.ToDouble(values[0]), Convert.ToDouble(values[1]));
            }

            return value;
        }

        /// <summary>
        ///     Creates a string representation of this object based on the current culture.
        /// </summary>
        /// <returns>
        ///     A string representation of this object.
        /// </returns>
        public override string ToString()
        {
            // This uses current-culture formatting. Empty prints as its two infinite values rather
            // than the word "Empty".
            return $"{_width},{_height}";
        }


        // Constructors

        /// <summary>
        ///     Constructor which sets the initial values to the values of the parameters.
        /// </summary>
        public DSize(double width, double height)
        {
            // Negative input is logged and both dimensions become 0 instead of throwing, unlike
            // the Width and Height setters. So new DSize(-1, 5) yields a 0 by 0 size, and Empty
            // can never come from here.
            if ((width < 0.0) || (height < 0.0))
            {
                Infrastructure.Logger.WriteLineError("Size_WidthAndHeightCannotBeNegative({0},{1})", width, height);
                width = height = 0.0;
            }

            _width = width;
            _height = height;
        }


        // Statics

        /// <summary>
        ///     Empty - a static property that provides a Size with Width and Height
        ///     set to negative Infinity.  This is the only situation where
        ///     Size can have a negative width or height.
        /// </summary>
        public static DSize Empty => s_empty;


        // Public Properties

        /// <summary>
        ///     IsEmpty - returns true if this Size is the Empty size (both width and height are
        ///     negative Infinity).
        /// </summary>
        public bool IsEmpty { get { return _width < 0.0; } }

        /// <summary>
        ///     Width - double.  Default value is 0.
        /// </summary>
        public double Width
        {
            get
            {
                return _width;
            }
            set
            {
                // IsEmpty tests only the width. The constructor and setters never store a negative
                // width, so only Empty fails here. This runs before the sign check, so no value at
                // all can be set on Empty.
                if (IsEmpty)
                {
                    throw new InvalidOperationException("Size_CannotModifyEmptySize");
                }
                if (value < 0)
                {
                    throw new ArgumentException("Size_WidthCannotBeNegative");
                }

                _width = value;
            }
        }

        /// <summary>
        ///     Height - double.  Default value is 0.
        /// </summary>
        public double Height
        {
            get
            {
                return _height;
            }
            set
            {
                if (IsEmpty)
                {
                    throw new InvalidOperationException("Size_CannotModifyEmptySize");
                }
                if (value < 0)
                {
                    throw new ArgumentException("Size_HeightCannotBeNegative");
                }

                _height = value;
            }
        }

        // Explicit Conversions
        /// <summary>
        ///     Explicitly cast a Size into a DPoint
        /// </summary>
        public static explicit operator DPoint(DSize size)
        {
            // The raw fields are copied, so Empty converts to a point at negative infinity on both
            // axes.
            return new DPoint(size._width, size._height);
        }

        /// <summary>
        /// Empty is built here because the constructor turns negative values into zero. The object
        /// initializer goes through the parameterless struct constructor and sets both fields to
        /// negative infinity directly.
        /// </summary>
        private static DSize CreateEmptySize()
        {
            var size = new DSize
            {
                _width = double.NegativeInfinity,
                _height = double.NegativeInfinity
            };
            return size;
        }
    }
}
