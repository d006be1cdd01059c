/*
 * Physical coordinate kinds, with tissue further split into convex, linear and their TV forms.
 */
namespace Alsaren.vCloud.Common.Vid2.Visuals
{
    public enum PhysicalCoordinateType
    {
        Tissue,
        TimeMotion,
        ConvexTissue,
        LinearTissue,
        ConvexTVTissue,
        LinearTVTissue,
        Doppler,
        TissueTimeMotion,
        MAM,
        PWV
    }
}
