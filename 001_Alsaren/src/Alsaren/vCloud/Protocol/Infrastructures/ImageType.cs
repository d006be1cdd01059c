/*
 * Image kinds with explicit codes 1 to 5; no member is 0, so default(ImageType) matches no name.
 */
namespace Alsaren.vCloud.Protocol.Infrastructures
{
    public enum ImageType
    {
        Local = 1,
        Ob = 2,
        WorkSheet = 3,
        Remote = 4,
        DigitalSignature = 5,
    }
}
