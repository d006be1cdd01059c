namespace Alsaren.DataTypes
{
    /// <summary>
    ///     Represents an x-skew and y-skew transformation.
    /// </summary>
    public class DSkewTransform
    {
        #region Constructors

        /// <summary>
        ///     Initializes a new instance of the SkewTransform class.
        ///     to the provided angles and center point.
        /// </summary>
        /// <param name="angleX">Degrees to skew along the X axis.</param>
        /// <param name="angleY">Degrees to skew along the Y axis.</param>
        /// <param name="centerX">X center location to skew around.</param>
        /// <param name="centerY">Y center location to skew around.</param>
        public DSkewTransform(
            double angleX, double angleY,
            double centerX, double centerY)
        {
            // With the center at the origin both translations would do nothing, so they are
            // skipped.
            bool doCenter = (centerX != 0.0) || (centerY != 0.0);

            if (doCenter)
            {
                // The skew sits between moving the center to the origin and moving it back. The
                // three matrix calls must stay in this order.
                _matrix.Translate(-centerX, -centerY);
            }

            _matrix.Skew(angleX, angleY);

            if (doCenter)
            {
                _matrix.Translate(centerX, centerY);
            }
        }
        #endregion Constructors

        #region Private Methods

        // NOTE: This constructor is here to allow us to create an inverted SkewTransform
        //       without modifying the current Matrix object. We want to keep this constructor
        //       private so that it does not appear in our public API.
        private DSkewTransform(DMatrix matrix)
        {
            _matrix = matrix;
        }

        #endregion

        /// <summary>
        ///     Returns an inverted version of this transformation.
        /// </summary>
        public DSkewTransform Inverse
        {
            get
            {
                // A new instance is built on each read, wrapping the inverted matrix through the
                // private constructor.
                DMatrix matrix = _matrix;
                matrix.Invert();
                return new DSkewTransform(matrix);
            }
        }

        /// <summary>
        ///     Applies the transformation to a point.
        /// </summary>
        public DPoint Transform(DPoint point)
        {
            return _matrix.Transform(point);
        }

        #region Private Fields

        private DMatrix _matrix;
        #endregion Private Fields
    }
}
