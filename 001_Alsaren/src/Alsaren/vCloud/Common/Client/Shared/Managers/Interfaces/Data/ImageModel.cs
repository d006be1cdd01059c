/*
 * Base image record: an id, the raw bytes and a file extension, all settable. Signature, logo and
 * remote images derive from it.
 */
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data
{
    /// <summary>
    /// 影像模型
    /// </summary>
    public class ImageModel:IFileStorage
    {
        public string Id { get; set; }

        public byte[] ImageBytes { get; set; }

        public string FileExtension { get; set; }
    }
}
