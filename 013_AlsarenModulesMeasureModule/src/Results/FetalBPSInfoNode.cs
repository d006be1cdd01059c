/*
 * Holds one fetus's BPS result set (the chosen method id, the list of scored points and the
 * computed result) and saves and restores it as a "FetalBPS" XML element. Update replaces all
 * three values together. Initailize reads the XML into temporary values and then calls Update, so
 * a load replaces whatever the node held before. The static ToXml and ToObject methods serialize
 * an existing node or build a new one from XML. The fetus index given to the constructor never
 * changes and is also the node's name.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Alsaren.Infrastructure.Collections;
using Alsaren.Models.Base.Persistence;
using Alsaren.Modules.ExamInfoModule;

namespace Alsaren.Modules.MeasureModule.Results
{
    public class FetalBPSInfoNode : IFetalBPSInfoNode, ISerializableData, INamedObject<int>
    {
        private const string TypeName = "Measure.FetalBPSInfoNode";
        private readonly int _fetusIndex;
        private readonly NotificationList<IFetalBPSPoint> _parameters;

        /// <summary>
        /// The name exposed through INamedObject is the fetus index fixed at construction.
        /// </summary>
        int INamedObject<int>.Name
        {
            get { return _fetusIndex; }
        }

        public string MethodId { get; private set; }

        public IReadableList<IFetalBPSPoint> Parameters
        {
            get { return _parameters; }
        }

        public IFetalBPSResult Result { get; private set; }

        public bool IsWorking { get; set; }

        string ISerializableData.TypeName
        {
            get { return TypeName; }
        }

        public FetalBPSInfoNode(int fetusIndex)
        {
            _fetusIndex = fetusIndex;
            _parameters = new NotificationList<IFetalBPSPoint>();
            // A new node starts as working. A node restored from XML instead takes IsWorking from
            // the attribute, which defaults to false when it is missing.
            this.IsWorking = true;
        }

        public void Update(string method, IEnumerable<IFetalBPSPoint> parameters, IFetalBPSResult result)
        {
            MethodId = method;
            // Clearing before adding makes this a replacement rather than an append. An empty
            // sequence leaves the list empty.
            _parameters.Clear();
            _parameters.AddRange(parameters);
            Result = result;
        }                                                                                   

        public static XmlElement ToXml(ISerializableData obj, XmlDocument xmlDoc)
        {
            if(obj is FetalBPSInfoNode)
                return ((FetalBPSInfoNode)obj).Serialize(xmlDoc);
            return null;
        }

        public static ISerializableData ToObject(object context, XmlElement xmlElement)
        {
            if (xmlElement != null)
            {
                // A missing FetusIndex attribute yields -1. The null context is what Initailize
                // passes on to SerializeHelper.DeSerialize for each point and for the result.
                var o = new FetalBPSInfoNode(SerializeHelper.ParseAttributeValue(xmlElement, "FetusIndex", -1));
                o.Initailize(xmlElement, null);
                return o;
            }
            return null;
        }

        public XmlElement Serialize(XmlDocument xmlDoc)
        {
            // 总元素
            var xmlElement = xmlDoc.CreateElement("FetalBPS");
            xmlElement.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "TypeName", TypeName));
            xmlElement.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "FetusIndex", _fetusIndex));
            xmlElement.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "MethodId", this.MethodId));
            xmlElement.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "IsWorking", this.IsWorking));

            // The Parameters element is written only when at least one point is non-null. Null
            // points are skipped, so reading back returns only the non-null ones.
            if (this.Parameters.Count(x => x != null) > 0)
            {
                var parameters = xmlDoc.CreateElement("Parameters");
                foreach (IFetalBPSPoint point in this.Parameters)
                {
                    if (point == null)
                        continue;
                    XmlElement pointElement = SerializeHelper.Serialize(point, xmlDoc);
                    parameters.AppendChild(pointElement);
                }
                xmlElement.AppendChild(parameters);
            }

            if (this.Result != null)
            {
                // Initailize looks for this child under the name BPSResult, so the result is
                // restored only if its own serializer writes an element with that name.
                var result = SerializeHelper.Serialize(this.Result, xmlDoc);
                xmlElement.AppendChild(result);
            }

            return xmlElement;
        }

        public void Initailize(XmlElement xmlElement, object context)
        {
            // A missing MethodId comes back as an empty string.
            var methodId = SerializeHelper.ParseAttributeValue(xmlElement, "MethodId", string.Empty);
            this.IsWorking = SerializeHelper.ParseAttributeValue(xmlElement, "IsWorking", false);
            var xmlParameters = new List<IFetalBPSPoint>();
            IFetalBPSResult result =null;

            var parametersNode = xmlElement.SelectSingleNode("Parameters");
            if (parametersNode != null)
            {
                foreach (XmlElement parameter in parametersNode.ChildNodes)
                {
                    if (parameter != null)
                    {
                        // Children that do not deserialize to an IFetalBPSPoint are dropped
                        // without error.
                        var p = (SerializeHelper.DeSerialize(context, parameter)) as IFetalBPSPoint;
                        if (p != null)
                        {
                            xmlParameters.Add(p);
                        }
                    }
                }
            }

            var resultElement = xmlElement.SelectSingleNode("BPSResult") as XmlElement;
            if (resultElement != null)
            {
                result = SerializeHelper.DeSerialize(context, resultElement) as IFetalBPSResult;
            }

            Update(methodId, xmlParameters, result);
        }
    }
}
