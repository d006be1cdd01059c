/*
 * Internal file-storage record that pairs an id and a path with raw image bytes; all are plain
 * settable properties.
 */
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Training
{
    /// <summary>
    /// IFileStorage is for json serialization.
    /// </summary>
    internal class CourseImageData : IFileStorage
    {
        public string Id { get; set; }

        public byte[] ImageDatas { get; set; }

        public string Path { get; set; }
    }
}
