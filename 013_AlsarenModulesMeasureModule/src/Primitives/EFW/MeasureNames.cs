// Written for the build: declared nowhere in the sources. The names of the measure items the fetal
// weight formulas read (the item names the applications give them, as the other formula groups spell
// them out).
namespace Alsaren.Modules.MeasureModule.Primitives.EFW
{
    internal static class MeasureNames
    {
        internal const string AC = "AC";
        internal const string APTD = "APTD";
        internal const string AxT = "AxT";
        internal const string BPD = "BPD";
        internal const string FL = "FL";
        internal const string SL = "SL";
        internal const string TTD = "TTD";
    }
}
