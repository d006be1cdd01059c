using System;

namespace Alsaren.DataTypes
{
    /// <summary>
    /// A 3x2 affine matrix (M11, M12, M21, M22, OffsetX, OffsetY), the WPF-free counterpart of
    /// Matrix. default(DMatrix) is the identity, so a field can be used without setting it up.
    /// Points are row vectors: (x, y) becomes (x*M11 + y*M21 + OffsetX, x*M12 + y*M22 + OffsetY).
    /// </summary>
    [Serializable]
    [System.ComponentModel.TypeConverter(typeof(MatrixConverter))]
    public struct DMatrix
    {
        // Stored as the difference from the identity, so that the zeroed default is the identity.
        private double _d11;
        private double _m12;
        private double _m21;
        private double _d22;
        private double _offsetX;
        private double _offsetY;

        public DMatrix(double m11, double m12, double m21, double m22, double offsetX, double offsetY)
        {
            _d11 = m11 - 1;
            _m12 = m12;
            _m21 = m21;
            _d22 = m22 - 1;
            _offsetX = offsetX;
            _offsetY = offsetY;
        }

        public static DMatrix Identity => default(DMatrix);

        // Written for the build: the render module's view models (016) keep the coordinate transforms as WPF matrices.
        public static implicit operator System.Windows.Media.Matrix(DMatrix m) => new System.Windows.Media.Matrix(m.M11, m.M12, m.M21, m.M22, m.OffsetX, m.OffsetY);

        public static implicit operator DMatrix(System.Windows.Media.Matrix m) => new DMatrix(m.M11, m.M12, m.M21, m.M22, m.OffsetX, m.OffsetY);

        public double M11 { get => _d11 + 1; set => _d11 = value - 1; }
        public double M12 { get => _m12; set => _m12 = value; }
        public double M21 { get => _m21; set => _m21 = value; }
        public double M22 { get => _d22 + 1; set => _d22 = value - 1; }
        public double OffsetX { get => _offsetX; set => _offsetX = value; }
        public double OffsetY { get => _offsetY; set => _offsetY = value; }

        public bool IsIdentity => this == Identity;

        public double Determinant => M11 * M22 - M12 * M21;

        public bool HasInverse => Determinant != 0;

        public static DMatrix operator *(DMatrix trans1, DMatrix trans2)
        {
            return new DMatrix(
                trans1.M11 * trans2.M11 + trans1.M12 * trans2.M21,
                trans1.M11 * trans2.M12 + trans1.M12 * trans2.M22,
                trans1.M21 * trans2.M11 + trans1.M22 * trans2.M21,
                trans1.M21 * trans2.M12 + trans1.M22 * trans2.M22,
                trans1.OffsetX * trans2.M11 + trans1.OffsetY * trans2.M21 + trans2.OffsetX,
                trans1.OffsetX * trans2.M12 + trans1.OffsetY * trans2.M22 + trans2.OffsetY);
        }

        public static bool operator ==(DMatrix matrix1, DMatrix matrix2)
        {
            return matrix1._d11 == matrix2._d11 && matrix1._m12 == matrix2._m12 && matrix1._m21 == matrix2._m21
                && matrix1._d22 == matrix2._d22 && matrix1._offsetX == matrix2._offsetX && matrix1._offsetY == matrix2._offsetY;
        }

        public static bool operator !=(DMatrix matrix1, DMatrix matrix2)
        {
            return !(matrix1 == matrix2);
        }

        public override bool Equals(object o)
        {
            return o is DMatrix && this == (DMatrix)o;
        }

        public override int GetHashCode()
        {
            return M11.GetHashCode() ^ _m12.GetHashCode() ^ _m21.GetHashCode() ^ M22.GetHashCode() ^ _offsetX.GetHashCode() ^ _offsetY.GetHashCode();
        }

        /// <summary>Appends a translation.</summary>
        public void Translate(double offsetX, double offsetY)
        {
            _offsetX += offsetX;
            _offsetY += offsetY;
        }

        /// <summary>Appends a scale about the origin.</summary>
        public void Scale(double scaleX, double scaleY)
        {
            this *= new DMatrix(scaleX, 0, 0, scaleY, 0, 0);
        }

        /// <summary>Appends a skew; the angles are in degrees.</summary>
        public void Skew(double skewX, double skewY)
        {
            this *= new DMatrix(1, Math.Tan(skewY * Math.PI / 180), Math.Tan(skewX * Math.PI / 180), 1, 0, 0);
        }

        /// <summary>Inverts this matrix; throws when it has no inverse.</summary>
        public void Invert()
        {
            double determinant = Determinant;
            if (determinant == 0)
            {
                throw new InvalidOperationException("Transform_NotInvertible");
            }
            this = new DMatrix(
                M22 / determinant,
                -M12 / determinant,
                -M21 / determinant,
                M11 / determinant,
                (M21 * OffsetY - OffsetX * M22) / determinant,
                (OffsetX * M12 - M11 * OffsetY) / determinant);
        }

        public DPoint Transform(DPoint point)
        {
            return new DPoint(point.X * M11 + point.Y * M21 + OffsetX, point.X * M12 + point.Y * M22 + OffsetY);
        }

        public DVector Transform(DVector vector)
        {
            return new DVector(vector.X * M11 + vector.Y * M21, vector.X * M12 + vector.Y * M22);
        }

        /// <summary>
        /// The position moves as a point, the displacement (Dx, Dy) as a vector.
        /// </summary>
        public VecPoint Transform(VecPoint point)
        {
            return new VecPoint
            {
                X = (float)(point.X * M11 + point.Y * M21 + OffsetX),
                Y = (float)(point.X * M12 + point.Y * M22 + OffsetY),
                Dx = (float)(point.Dx * M11 + point.Dy * M21),
                Dy = (float)(point.Dx * M12 + point.Dy * M22)
            };
        }

        /// <summary>
        /// Written for the image views: they bind a coordinate transform's matrix (CoordinateTransform) to the WPF Matrix
        /// their area controls hold, which a binding converts through this converter.
        /// </summary>
        public class MatrixConverter : System.ComponentModel.TypeConverter
        {
            public override bool CanConvertTo(System.ComponentModel.ITypeDescriptorContext context, Type destinationType)
            {
                return destinationType == typeof(System.Windows.Media.Matrix) || base.CanConvertTo(context, destinationType);
            }

            public override object ConvertTo(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
            {
                return destinationType == typeof(System.Windows.Media.Matrix) ? (System.Windows.Media.Matrix)(DMatrix)value : base.ConvertTo(context, culture, value, destinationType);
            }
        }
    }
}
