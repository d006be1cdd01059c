/*
 * Describes a numeric range by Min and Max, plus an explicit array of Values.
 */
namespace Alsaren.Models.Base.ParamMetas
{
    public interface IRangeMeta
    {
        float Max { get; }
        float Min { get; }
        float[] Values { get; }
    }
}
