/*
 * GetSRDicomFile returns bytes and reports width, height and the URM physical size through ref
 * parameters; it sits beside the isSRDen and isSRVel checks.
 */
namespace Alsaren.Models.Base.VisualAreas
{
    public interface ISRDicom
    {
        byte[] GetSRDicomFile(ref int width,ref int height, ref double UrmPhysicalwidth, ref double UrmPhysicalheight);

        bool isSRDen();
        
        bool isSRVel();
    }
}
