/*
 * An XmlTextReader that opens its file through AlsarenFileStream, bypassing AlsarenFile's
 * provider, and turns off resolution of external resources.
 */
using System.Xml;

namespace System.IO
{
    /// <summary>
    /// 加载xml文件
    /// </summary>
    public class AlsarenXmlTextReader : XmlTextReader
    {
        /// <summary>
        /// 加载xml文件
        /// </summary>
        /// <param name="file"></param>
        public AlsarenXmlTextReader(string file) : base(new AlsarenFileStream(file, FileMode.Open, FileAccess.Read, FileShare.Read, 1, FileOptions.None))
        {
            XmlResolver = null;
        }
    }
}
