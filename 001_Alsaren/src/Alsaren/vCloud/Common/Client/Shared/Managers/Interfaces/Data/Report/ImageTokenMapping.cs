/*
 * Serializable pairs of an image name and a token, plus FileMapping, which holds such pairs in a
 * list. That list starts empty rather than null when the constructor runs.
 */
using System.Collections.Generic;

using System.Runtime.Serialization;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Report
{
    [DataContract]
    public class ImageTokenMapping
    {
        [DataMember]
        public string ImageName { get; set; }

        [DataMember]
        public string Token { get; set; }

        public ImageTokenMapping(string imageName, string token)
        {
            ImageName = imageName;
            Token = token;
        }
    }

    [DataContract]
    public class FileMapping
    {
        [DataMember]
        public List<ImageTokenMapping> ImageTokenMapping { get; set; }

        public FileMapping()
        {
            ImageTokenMapping = new List<ImageTokenMapping>();
        }
    }
}
