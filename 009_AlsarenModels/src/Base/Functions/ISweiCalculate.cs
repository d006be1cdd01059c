/*
 * Named function computing an array for points of a geometry type and SWEI kind in an area.
 */
using Alsaren.DataTypes;
using Alsaren.Infrastructure.Collections;
using Alsaren.Models.Base.VisualAreas;

namespace Alsaren.Models.Base.Functions
{
    public interface ISweiCalculate : IFunction, INamedObject<string>
    {
        double[] ComputeSwei(IVisualArea hostArea, DPoint[] points, GeometryType type, int sweiKind);
    }
}
