/*
 * Internal file storage record holding raw image bytes in a public field, with an id and a path.
 */
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data
{
    class ImageData : IFileStorage
    {
        public byte[] ImageDatas;
        public string Id { get; set; }
        public string Path { get; set; }
    }
}
