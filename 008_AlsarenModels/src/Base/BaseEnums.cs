/*
 * Declares plain enumerations for image size levels, meta modes, physical probe kinds and process
 * modes. Each is numbered from zero in declaration order, so reordering members changes their
 * integer values.
 */
namespace Alsaren.Models.Base
{
    public enum ImageSizeLevelEnum
    {
        Small,
        Middle,
        Large
    }

    public enum MetaModeEnum
    {
        Common,
        Tissue,
        Flow,
        Doppler,
        Trace
    }

    public enum ProbePhysicalEnum
    {
        Undefined,
        Linear,
        Convex,
        Sector
    }

    public enum ProcessMode
    {
        BeforeOther,
        AfterOther,
        AfterParam,
        ResetValues,
        Reread,
        LoadedFromPersist
    }
}
