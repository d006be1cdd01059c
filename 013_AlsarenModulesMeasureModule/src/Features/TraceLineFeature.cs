/*
 * A polyline feature that adds only its own serialization type name and a pair of static
 * converters. One converter writes an instance to XML; the other rebuilds an instance from an XML
 * element through the protected empty constructor.
 */
using Alsaren.Modules.MeasureModule.Items;
using System.Windows;
using System.Collections.Generic;
using Alsaren.Infrastructure.Enums;
using Alsaren.Models.Base.Persistence;
using Alsaren.Modules.MeasureModule.Primitives;
using System.Xml;

namespace Alsaren.Modules.MeasureModule.Features
{
    public class TraceLineFeature : PolyLineFeature
    {
        /// <summary>
        /// Returned through TypeName, so serialized data names this subtype rather than the base
        /// polyline.
        /// </summary>
        private static readonly string _typeName = "Measure.TraceLineFeature";

        protected override string TypeName
        {
            get
            {
                return _typeName;
            }
        }

        public TraceLineFeature(IEnumerable<Point> vertices,
            IMeasureItem refItem,
            Unit xUnit,
            Unit yUnit)
            :
            base(vertices, refItem, xUnit, yUnit)
        {
           
        }

        /// <summary>
        /// Used by ToObject, which creates an empty instance and then fills it from XML.
        /// </summary>
        protected TraceLineFeature()
        {

        }

        public static XmlElement ToXml(ISerializableData obj, XmlDocument xmlDocument)
        {
            // Any object that is not a TraceLineFeature, including null, yields null instead of an
            // element.
            var traceLine = obj as TraceLineFeature;
            if (traceLine != null)
            {
                return traceLine.Serialize(xmlDocument);
            }
            return null;
        }

        public static ISerializableData ToObject(object context, XmlElement xmlElement)
        {
            // A null element yields null rather than an empty feature.
            if (xmlElement != null)
            {
                var traceLine = new TraceLineFeature();
                traceLine.Initailize(xmlElement, null);
                return traceLine;
            }
            return null;
        }
    }
}
