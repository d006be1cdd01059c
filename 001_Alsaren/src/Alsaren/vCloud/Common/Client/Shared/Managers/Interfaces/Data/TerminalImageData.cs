/*
 * Holds a terminal image's bytes with its file path and an Id for file storage.
 */
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data
{
    internal class TerminalImageData : IFileStorage
    {
        public string Id { get; set; }
        public string FilePath { get; set; }
        public byte[] ImageDatas;
    }
}
