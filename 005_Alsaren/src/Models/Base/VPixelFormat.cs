/*
 * Lists the pixel layouts a bitmap can report; None is 0, the default.
 */
namespace Alsaren.Models.Base
{
    public enum VPixelFormat
    {
        None,
        V_Bgr24,
        V_Bgra32,
        V_Bgr32,
        V_Pbgra32,
    }
}
