/*
 * Image formats with explicit codes 0 to 3; Png, at 0, is the default.
 */
namespace Alsaren.vCloud.Protocol.Infrastructures
{
    public enum PosterImageFormat
    {
        Png = 0,
        Jpeg = 1,
        Bmp = 2,
        Gif = 3,
    }
}
