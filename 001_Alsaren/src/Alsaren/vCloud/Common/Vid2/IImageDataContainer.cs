/*
 * Internal contract for any holder of settable raw image bytes.
 */
namespace Alsaren.vCloud.Common.Vid2
{
    /// <summary>
    /// Vid对外接口，包含图片.
    /// </summary>
    internal interface IImageDataContainer
    {
        byte[] ImageData { get; set; }
    }
}
