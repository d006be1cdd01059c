namespace Alsaren.Models.Dicom.ReplayV1.Modes
{
    /// <summary>
    /// Written from its callers: the mode of a DICOM image replayed by the first version of the
    /// replay (the touch panel's DICOM pages match it). The DICOM replay engine is not in the
    /// sources, so nothing here makes one.
    /// </summary>
    public interface IDicom
    {
    }
}
