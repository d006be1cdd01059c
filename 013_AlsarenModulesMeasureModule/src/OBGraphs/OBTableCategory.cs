// Written for the build: declared nowhere in the sources; the values are the ones the callers name.
namespace Alsaren.Modules.MeasureModule.OBGraphs
{
    /// <summary>
    /// The kinds of OB table, named as their folders under OBTables.
    /// </summary>
    public enum OBTableCategory
    {
        GA,
        FG,
        EFW,
        // the extra femur and head tables the OB graph (016) lists beside an author's growth tables
        Femur = EFW + 1, Head,
    }
}
