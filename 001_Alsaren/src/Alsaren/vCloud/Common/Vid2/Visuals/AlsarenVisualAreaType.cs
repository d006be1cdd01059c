namespace Alsaren.vCloud.Common.Vid2.Visuals
{
    /// <summary>
    /// ZoomTissue and ZoomFlow share a line but keep separate consecutive values.
    /// </summary>
    public enum AlsarenVisualAreaType
    {
        Tissue,
        Flow,
        TimeMotion,
        Doppler,
        TissueTimeMotion,
        Trace,
        Colorbar,
        Tissue3D,
        ZoomTissue, ZoomFlow,
        AssociateTissue, AssociateFlow,
        // Written for the build: the cloud display's replay visual tells the TView linear layout by these two areas.
        ElectronicLener, ElasticBox,
        // The DICOM export names the tissue area so.
        TissueArea = Tissue
    }
}
