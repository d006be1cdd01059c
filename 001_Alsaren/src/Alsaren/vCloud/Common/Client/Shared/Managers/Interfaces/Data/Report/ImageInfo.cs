using System.Runtime.Serialization;
using Alsaren.IUS.Common.IO;
using Alsaren.vCloud.Protocol.Infrastructures;
using System;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Report
{
    /// <summary>
    /// Reference to one report image. ImageBuffer holds the loaded bytes and is not serialized, so
    /// it is empty after deserialization.
    /// </summary>
    [DataContract]
    public class ImageInfo
    {
        /// <summary>
        /// Image's name, contains extension name.
        /// </summary>
        [DataMember]
        public string Name { get; set; }

        /// <summary>
        /// The id of ExamData.
        /// </summary>
        [DataMember]
        public string ExamDataId { get; set; }

        [DataMember]
        public ImageType Type { get; set; }

        [IgnoreDataMember]
        public IBuffer ImageBuffer { get; set; }
    }
}
