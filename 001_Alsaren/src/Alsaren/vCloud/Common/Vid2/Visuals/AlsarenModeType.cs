namespace Alsaren.vCloud.Common.Vid2.Visuals
{
    /// <summary>
    /// Undefined is zero and thus the default mode.
    /// </summary>
    public enum AlsarenModeType
    {
        Undefined,
        Tissue,
        Flow,
        Doppler,
        TissueTM,
        Tissue3D,
        FlowM,
        // The DICOM export names the 2D tissue mode so.
        Precise2D = Tissue
    }
}
