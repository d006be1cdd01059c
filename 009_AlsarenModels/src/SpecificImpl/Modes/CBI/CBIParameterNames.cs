using Alsaren.DataManager.Infrastructure;

namespace Alsaren.Models.SpecificImpl.Modes
{
    /// <summary>
    /// Written from its callers (the touch panel's CBI page): the record parameters of the CBI scan it names, by
    /// their text (VName gives names it does not list their ids). The page compares the resolution with a parameter's
    /// id as a number.
    /// </summary>
    public static class CBIParameterNames
    {
        public static readonly RecordParams DestroyIndex = VName.ToEnum("DestroyIndex");

        public static readonly RecordParams dbaFormat = VName.ToEnum("dbaFormat");

        public static readonly RecordParams dbaFormatUd = VName.ToEnum("dbaFormatUd");

        public static readonly int dbaResolution = (int)VName.ToEnum("dbaResolution");
    }
}
