using System.IO;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Carotid
{
    /// <summary>
    /// Reads the carotid surface and model files, which are written as the VID stream is.
    /// </summary>
    internal class Carotid3DStreamReader : Alsaren.vCloud.Common.Vid2.AlsarenStreamReader
    {
        private readonly Stream _stream;

        public Carotid3DStreamReader(Stream stream) : base(stream)
        {
            _stream = stream;
        }

        /// <summary>
        /// Goes back to the start of the file, to read it again in another layout.
        /// </summary>
        public void Reset()
        {
            _stream.Position = 0;
        }
    }
}
