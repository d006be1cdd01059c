/*
 * A StreamReader that opens a path through AlsarenFileStream for sequential, shared reading, with
 * UTF-8 as the default encoding, or wraps a given stream.
 */
using System.IO;
using System.Text;

namespace System.IO
{
    /// <summary>
    /// 文件读取流
    /// </summary>
    public class AlsarenStreamReader : StreamReader
    {
        public AlsarenStreamReader(string path, Encoding encoding = null)
            : base(new AlsarenFileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read, 4096, FileOptions.SequentialScan), encoding ?? Encoding.UTF8)
        {
        }

        public AlsarenStreamReader(Stream stream)
            : base(stream)
        {
        }
    }
}
