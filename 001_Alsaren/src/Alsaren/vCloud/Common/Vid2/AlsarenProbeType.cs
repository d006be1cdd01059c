namespace Alsaren.vCloud.Common.Vid2
{
    /// <summary>
    /// Undefined is zero and is therefore the default for an unset probe.
    /// </summary>
    public enum AlsarenProbeType
    {
        Undefined,
        Linear,
        Convex,
        Sector,
        // The DICOM export names the convex probe so.
        CurveArray = Convex
    }
}
