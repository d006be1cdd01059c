// Written for the build: declared nowhere in the sources; the values are the ones the callers name.
namespace Alsaren.Modules.MeasureModule.Primitives
{
    public enum StraightLineShapeEnum
    {
        StraightLine,
        HalfCircle,
        // the name the measure adorner view model (016) gives the straight line
        Line = StraightLine,
    }
}
