using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Runtime.Serialization.Json;
using System.Xml;
using System.Xml.Serialization;

namespace Alsaren.Models.Base.Persistence
{
    /// <summary>
    /// Reads and writes the XML attributes of serializable data, culture-invariant.
    /// </summary>
    public static class SerializeHelper
    {
        /// <summary>
        /// The attribute of a saved document's root that holds its format version.
        /// </summary>
        public const string VersionKey = "Version";

        public static readonly Version Version1 = new Version(1, 0, 0, 0);

        public static readonly Version Version2 = new Version(2, 0, 0, 0);

        public static readonly Version CurrentVersion = Version2;

        private static readonly Dictionary<string, Func<ISerializableData, XmlDocument, XmlElement>> _writers
            = new Dictionary<string, Func<ISerializableData, XmlDocument, XmlElement>>();

        private static readonly Dictionary<string, Func<object, XmlElement, ISerializableData>> _readers
            = new Dictionary<string, Func<object, XmlElement, ISerializableData>>();

        /// <summary>
        /// Registers how data of one TypeName is written and read back; a later registration replaces an earlier one.
        /// </summary>
        public static void Register(string typeName, Func<ISerializableData, XmlDocument, XmlElement> toXml,
            Func<object, XmlElement, ISerializableData> toObject)
        {
            lock (_writers)
            {
                _writers[typeName] = toXml;
                _readers[typeName] = toObject;
            }
        }

        /// <summary>
        /// The element of data by the writer registered for its TypeName; null for null data or an unregistered type.
        /// </summary>
        public static XmlElement Serialize(ISerializableData data, XmlDocument xmlDoc)
        {
            if (data == null)
            {
                return null;
            }
            Func<ISerializableData, XmlDocument, XmlElement> toXml;
            lock (_writers)
            {
                _writers.TryGetValue(data.TypeName, out toXml);
            }
            return toXml != null ? toXml(data, xmlDoc) : null;
        }

        /// <summary>
        /// Reads an element by the reader registered for its TypeName attribute (else its element name);
        /// null when none is registered.
        /// </summary>
        public static ISerializableData DeSerialize(object context, XmlElement element)
        {
            if (element == null)
            {
                return null;
            }
            string typeName = ParseAttributeValue(element, "TypeName") ?? element.Name;
            Func<object, XmlElement, ISerializableData> toObject;
            lock (_writers)
            {
                _readers.TryGetValue(typeName, out toObject);
            }
            return toObject != null ? toObject(context, element) : null;
        }

        /// <summary>
        /// The attribute converted to T; default(T) when it is missing or does not convert.
        /// </summary>
        public static T ParseAttributeValue<T>(XmlElement element, string name)
        {
            return ParseAttributeValue(element, name, default(T));
        }

        /// <summary>
        /// The attribute's text, or defaultValue when there is no attribute.
        /// </summary>
        public static string ParseAttributeValue(XmlAttribute attribute, string defaultValue)
        {
            return attribute != null ? attribute.Value : defaultValue;
        }

        /// <summary>
        /// The text as gzip-packed UTF-8, the form an exam keeps its worksheet XML in.
        /// </summary>
        public static byte[] Compress(string text)
        {
            using (var output = new MemoryStream())
            {
                using (var gzip = new GZipStream(output, CompressionMode.Compress))
                {
                    var bytes = Encoding.UTF8.GetBytes(text);
                    gzip.Write(bytes, 0, bytes.Length);
                }
                return output.ToArray();
            }
        }

        public static string Decompress(byte[] data)
        {
            using (var gzip = new GZipStream(new MemoryStream(data), CompressionMode.Decompress))
            using (var reader = new StreamReader(gzip, Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }

        /// <summary>
        /// Saves data (XmlSerializer) in a file whose root carries the format version; the file's
        /// folder is made when missing.
        /// </summary>
        public static void XmlSerialize<T>(T data, string filePath, Version version)
        {
            var folder = Path.GetDirectoryName(filePath);
            if (!string.IsNullOrEmpty(folder))
            {
                Directory.CreateDirectory(folder);
            }
            // The serializer writes a whole document, which is then put under the root.
            var serialized = new XmlDocument();
            using (var stream = new MemoryStream())
            {
                new XmlSerializer(typeof(T)).Serialize(stream, data);
                stream.Position = 0;
                serialized.Load(stream);
            }
            var doc = new XmlDocument();
            var root = doc.CreateElement("Data");
            root.SetAttribute(VersionKey, version.ToString());
            root.AppendChild(doc.ImportNode(serialized.DocumentElement, true));
            doc.AppendChild(root);
            doc.Save(filePath);
        }

        /// <summary>
        /// Reads back what XmlSerialize saved; false when the file holds no such data.
        /// </summary>
        public static bool XmlDeserialize<T>(string filePath, out T data, out Version version)
        {
            data = default(T);
            version = null;
            var doc = new XmlDocument();
            doc.Load(filePath);
            var root = doc.DocumentElement;
            var element = root != null ? root.FirstChild as XmlElement : null;
            if (element == null || !Version.TryParse(root.GetAttribute(VersionKey), out version))
            {
                return false;
            }
            data = (T)new XmlSerializer(typeof(T)).Deserialize(new XmlNodeReader(element));
            return true;
        }

        /// <summary>
        /// The value as JSON text (the annotations keep their properties so).
        /// </summary>
        public static string JsonSerialize(object value)
        {
            if (value == null) return null;
            using (var stream = new MemoryStream())
            {
                new DataContractJsonSerializer(value.GetType()).WriteObject(stream, value);
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        public static object JsonDeSerialize(Type type, string json)
        {
            if (string.IsNullOrEmpty(json)) return null;
            using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(json)))
            {
                return new DataContractJsonSerializer(type).ReadObject(stream);
            }
        }

        public static XmlAttribute CreateAttribute<T>(XmlDocument xmlDoc, string name, T value)
        {
            XmlAttribute attribute = xmlDoc.CreateAttribute(name);
            attribute.Value = Convert.ToString(value, CultureInfo.InvariantCulture);
            return attribute;
        }

        /// <summary>
        /// The attribute's text, or null when the element lacks it.
        /// </summary>
        public static string ParseAttributeValue(XmlElement element, string name)
        {
            XmlAttribute attribute = element.Attributes[name];
            return attribute != null ? attribute.Value : null;
        }

        /// <summary>
        /// The attribute converted to T ("0"/"1" also read as bool, enums by name or number);
        /// defaultValue when it is missing or does not convert.
        /// </summary>
        public static T ParseAttributeValue<T>(this XmlElement element, string name, T defaultValue)
        {
            string text = ParseAttributeValue(element, name);
            if (text == null)
            {
                return defaultValue;
            }
            try
            {
                Type type = typeof(T);
                if (type == typeof(string))
                {
                    return (T)(object)text;
                }
                if (type == typeof(bool) && (text == "0" || text == "1"))
                {
                    return (T)(object)(text == "1");
                }
                if (type.IsEnum)
                {
                    return (T)Enum.Parse(type, text, true);
                }
                if (type == typeof(Guid))
                {
                    return (T)(object)Guid.Parse(text);
                }
                return (T)Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
            }
            catch (FormatException)
            {
                return defaultValue;
            }
            catch (ArgumentException)
            {
                return defaultValue;
            }
            catch (OverflowException)
            {
                return defaultValue;
            }
        }
    }
}
