/*
 * Loads XML from a file through AlsarenFile.OpenRead, so reads go through its provider, and
 * disposes the stream once loading ends.
 */
using System.Xml;
using System.Xml.Linq;

namespace System.IO
{
    public static class AlsarenXDocument
    {
        /// <inheritdoc cref="XmlDocument.Load(string)"/>
        public static void LoadXmlDoc(this XmlDocument doc, string filePath)
        {
            using Stream stream = AlsarenFile.OpenRead(filePath);
            // With no resolver set, Load does not fetch external DTDs or entities that the
            // document references.
            doc.XmlResolver = null;
            doc.Load(stream);
        }

        /// <inheritdoc cref="XDocument.Load(string)"/>
        public static XDocument LoadXDocument(string filePath)
        {
            using Stream stream = AlsarenFile.OpenRead(filePath);
            return XDocument.Load(stream);
        }

        /// <inheritdoc cref="XElement.Load(string)"/>
        public static XElement LoadXElement(string filePath)
        {
            using Stream stream = AlsarenFile.OpenRead(filePath);
            return XElement.Load(stream);
        }
    }
}
