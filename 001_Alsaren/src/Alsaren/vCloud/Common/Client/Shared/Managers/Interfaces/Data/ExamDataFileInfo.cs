/*
 * Stores a file reference as a token string together with an image quality.
 */
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Attribute;
using Alsaren.vCloud.Protocol.Infrastructures;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data
{
    public class ExamDataFileInfo : LocalDbModelBase
    {
        /// <summary>
        /// Parsed from FileTokenString on every read, so only the string holds state; a string that
        /// does not split into exactly two parts on '/' throws InvalidDataException.
        /// </summary>
        [CustomIgnore]
        public FileToken FileToken
        {
            get { return new FileToken(FileTokenString); }
        }

        public string FileTokenString { get; set; }

        public ImageQuality ImageQuality { get; set; }
    }
}
