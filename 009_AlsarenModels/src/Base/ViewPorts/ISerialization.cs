/*
 * Writes to an XmlWriter and reads back from an XmlReader; reading also receives the logical
 * coordinate.
 */
using System.Xml;

namespace Alsaren.Models.Base.ViewPorts
{
    public interface ISerialization
    {
        void Serialize(XmlWriter writer);

        void Deserialize(XmlReader reader, ILogicalCoordinate logicalCoordinate);
    }
}
