using System.Xml;

namespace Alsaren.Models.Base.Persistence
{
    /// <summary>
    /// Data that writes itself to an XML element named by TypeName and reads itself back from one.
    /// </summary>
    public interface ISerializableData
    {
        string TypeName { get; }

        XmlElement Serialize(XmlDocument xmlDoc);

        void Initailize(XmlElement xmlElement, object context);
    }
}
