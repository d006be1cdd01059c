/*
 * Visual dimensionality: V2D is 0 and V3D is 1.
 */
namespace Alsaren.vCloud.Common.Vid2.Visuals
{
    public enum AlsarenVisualType
    {
        V2D,
        V3D
    }
}
