/*
 * Holds one window-type entry mapped by XmlSerializer from XML attributes: assembly name, type
 * name, a key stored in the TypeKey attribute, and a Cacheable flag.
 */
using System.Xml.Serialization;

namespace Alsaren.Services.UIService
{
    public class WindowTypeMapItem
    {
        [XmlAttribute(AttributeName = "AssemblyName")]
        public string AssemblyName { get; set; }

        [XmlAttribute(AttributeName = "TypeName")]
        public string TypeName { get; set; }

        [XmlAttribute(AttributeName = "TypeKey")]
        public string Key { get; set; }

        [XmlAttribute(AttributeName = "Cacheable")]
        public bool IsCacheable { get; set; }
    }
}
