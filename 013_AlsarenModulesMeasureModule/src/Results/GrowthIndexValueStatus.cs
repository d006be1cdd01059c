// Written for the build: declared nowhere in the sources; the values are the ones the callers name.
namespace Alsaren.Modules.MeasureModule.Results
{
    public enum GrowthIndexValueStatus
    {
        Failed,
        Success,
        OutOfTableRange,
        // the name the worksheet views (016) give a value found in the table
        Normal = Success,
    }
}
