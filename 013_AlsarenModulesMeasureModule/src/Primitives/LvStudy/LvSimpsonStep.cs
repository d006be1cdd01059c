// Written for the build: declared nowhere in the sources; the values are the ones the callers name.
namespace Alsaren.Modules.MeasureModule.Primitives.LvStudy
{
    public enum LvSimpsonStep
    {
        None,
        SplineBeginEdit,
        SplineEditing,
        SplineCompleted,
        Done,
    }
}
