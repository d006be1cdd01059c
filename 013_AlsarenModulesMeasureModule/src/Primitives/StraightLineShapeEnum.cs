// Written for the build: declared nowhere in the sources; the values are the ones the callers name.
namespace Alsaren.Modules.MeasureModule.Primitives
{
    public enum StraightLineShapeEnum
    {
        StraightLine,
        HalfCircle,
    }
}
