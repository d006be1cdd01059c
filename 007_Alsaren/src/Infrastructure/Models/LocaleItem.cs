/*
 * XML-serialized key/value pair: the key is read from a key attribute and the value from the
 * element's text.
 */
using System.Xml.Serialization;

namespace Alsaren.Infrastructure.Models
{
    public class LocaleItem
    {
        [XmlAttribute(AttributeName = "key")]
        public string Key { get; set; }

        [XmlText]
        public string Value { get; set; }
    }
}
