// Written for the build: declared nowhere in the sources; the values are the ones the callers name.
namespace Alsaren.Modules.MeasureModule.OBGraphs
{
    /// <summary>
    /// How an OB table gives its spread: mean only, mean and SD, or percentile columns.
    /// </summary>
    public enum TableType
    {
        Mean,
        SD,
        Percentage,
    }
}
