/*
 * Static entry points that pass BPS points and results to ObstetricDataProvider for conversion to
 * and from XML elements; each method forwards its arguments unchanged and returns the provider's
 * result.
 */
using Alsaren.Modules.MeasureModule.OBGraphs;

namespace Alsaren.Modules.MeasureModule.Persistence
{
    using System.Xml;

    using Alsaren.Models.Base.Persistence;

    public static class BPSSerializeHelper
    {
        public static XmlElement BPSPointToXml(ISerializableData obj, XmlDocument xmlDoc)
        {
            return ObstetricDataProvider.BPSPointToXml(obj, xmlDoc);
        }

        /// <summary>
        /// Read direction for points; context goes to the provider unchanged.
        /// </summary>
        public static ISerializableData ToBPSPoint(object context, XmlElement xmlElement)
        {
            return ObstetricDataProvider.ToBPSPoint(context, xmlElement);
        }

        public static XmlElement BPSResultToXml(ISerializableData obj, XmlDocument xmlDoc)
        {
            return ObstetricDataProvider.BPSResultToXml(obj, xmlDoc);
        }

        public static ISerializableData ToBPSResult(object context, XmlElement xmlElement)
        {
            return ObstetricDataProvider.ToBPSResult(context, xmlElement);
        }
    }
}
