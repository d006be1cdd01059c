/*
 * Declares the geometry kinds a strain computation accepts and a named function computing a strain
 * array for points in a visual area.
 */
using Alsaren.DataTypes;
using Alsaren.Infrastructure.Collections;
using Alsaren.Models.Base.VisualAreas;

namespace Alsaren.Models.Base.Functions
{
    public enum GeometryType
    {
        Trace = 0,
        Ellipse = 1,
        StraightLine = 2,
        Circle = 3,
    }
    
    public interface IElastoImageCalculate : IFunction, INamedObject<string>
    {
        double[] ComputeStrain(IVisualArea hostArea,DPoint[] points, GeometryType geometryType);
    }
}
