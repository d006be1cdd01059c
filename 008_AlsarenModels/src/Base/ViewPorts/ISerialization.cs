/*
 * Round-trips an object through XML: Serialize writes to an XmlWriter, and Deserialize reads from
 * an XmlReader together with an ILogicalCoordinate. IPhysicalCoordinate extends this contract.
 */
using System.Xml;
using Alsaren.Models.Base.Visuals;
using Alsaren.Infrastructure.Collections;
using Alsaren.Models.Base.Modes;
using Alsaren.Models.Base.VisualAreas;
using Alsaren.Models.Base.Adorners;

namespace Alsaren.Models.Base.ViewPorts
{
   public interface ISerialization
   {
       void Serialize(XmlWriter writer);
       void Deserialize(XmlReader reader, ILogicalCoordinate logicalCoordinate);
   }
}
