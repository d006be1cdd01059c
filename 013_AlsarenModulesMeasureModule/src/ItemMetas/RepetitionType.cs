// Written for the build: declared nowhere in the sources; the values are the ones the callers name.
namespace Alsaren.Modules.MeasureModule.ItemMetas
{
    public enum RepetitionType
    {
        Normal,
        NotRepeat,
        AlwaysRepeat,
    }
}
