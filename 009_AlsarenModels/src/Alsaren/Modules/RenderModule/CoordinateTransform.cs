/*
 * Holds the current pixel conversion matrices and axis units for a coordinate space and updates
 * them together.
 */
using Alsaren.DataTypes;
using Alsaren.Enums;
using Alsaren.Infrastructure.Enums;

namespace Alsaren.Modules.RenderModule
{
    public class CoordinateTransform
    {
        public DMatrix ConvertMatrix { get; set; }

        public DMatrix ReverseMatrix { get; set; }

        public Unit XUnit { get; set; }

        public Unit YUnit { get; set; }

        /// <summary>
        /// Assigns each of the four values that differs under its type's != operator and returns
        /// true if at least one changed. For example, new units with unchanged matrices still
        /// return true.
        /// </summary>
        public bool UpdateCoordinate2(DMatrix toPixelMatrix, DMatrix fromPixelToLogicalMatrix, Unit xunit, Unit yunit)
        {
            bool result = false;
            if (ConvertMatrix != toPixelMatrix)
            {
                ConvertMatrix = toPixelMatrix;
                result = true;
            }
            if (ReverseMatrix != fromPixelToLogicalMatrix)
            {
                ReverseMatrix = fromPixelToLogicalMatrix;
                result = true;
            }
            if (XUnit != xunit)
            {
                XUnit = xunit;
                result = true;
            }
            if (YUnit != yunit)
            {
                YUnit = yunit;
                result = true;
            }
            return result;
        }
    }
}
