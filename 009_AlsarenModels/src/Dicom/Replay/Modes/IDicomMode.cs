namespace Alsaren.Models.Dicom.Replay.Modes
{
    /// <summary>
    /// Written from its callers: the mode of a replayed DICOM image (the touch panel's DICOM pages
    /// match it). The DICOM replay engine is not in the sources, so nothing here makes one.
    /// </summary>
    public interface IDicomMode
    {
    }
}
