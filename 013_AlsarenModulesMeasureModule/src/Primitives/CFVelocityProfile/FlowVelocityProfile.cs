/*
 * Keeps velocity arrays, each tied to a host measured feature, and converts them to and from XML.
 * The list is a NotificationList whose change callback raises ProfileLinesChanged;
 * UpdateProfileLine, RemoveProfileLine, CopyFrom and Initailize all change it. Serialize writes
 * the unit and, for each line, the host feature's Guid and the velocities joined with ';' in
 * invariant culture. Loading maps those Guids back to straight-line features taken from the
 * measured results passed as context, and drops lines whose feature is not found.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Xml;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Enums;
using Alsaren.Modules.MeasureModule.Results;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Persistence;
using Alsaren.Models.Base.Visuals;

namespace Alsaren.Modules.MeasureModule.Primitives.CFVelocityProfile
{
    /// <summary>
    /// 研究频谱峰值连接线上的速度分布数据
    /// </summary>
    public class FlowVelocityProfile : ISerializableData
    {
        public const string Id = "Measure.FlowVelocityProfile";

        public struct ProfileLine
        {
            public MeasuredFeature HostFeature { get; set; }
            public double[] Velocities { get; set; }
        }

        private readonly NotificationList<ProfileLine> _profileLines;

        public FlowVelocityProfile()
        {
            VelocityUnit = Unit.cms;
            // The list reports its changes through the private handler below, which forwards them
            // to the virtual method.
            _profileLines = new NotificationList<ProfileLine>(OnProfileLinesChanged);
        }
        #region public members

        public event CollectionChangedEventHandler<ProfileLine> ProfileLinesChanged;
        /// <summary>
        /// 速度单位,一般为 cm/s
        /// </summary>
        public Unit VelocityUnit { get; private set; }
        /// <summary>
        /// 频谱中识别的速度与对应的本数线
        /// </summary>
        public IReadableList<ProfileLine> ProfileLines
        {
            get { return _profileLines; }
        }

        #endregion
        /// <summary>
        /// The event is copied to a local first, so the null check and the call use the same
        /// delegate.
        /// </summary>
        protected virtual void OnProfileLinesChanged(CollectionChangedArgs<ProfileLine> e)
        {
            var handler = ProfileLinesChanged;
            if (handler != null)
                handler(this, e);
        }

        private void OnProfileLinesChanged(object sender,
            CollectionChangedArgs<ProfileLine> e)
        {
            OnProfileLinesChanged(e);
        }


        /// <summary>
        /// Replaces the first line whose host compares equal with ==, otherwise appends one. For
        /// example, updating feature A twice leaves one entry that holds the second array. The
        /// array is stored as given, not copied.
        /// </summary>
        public void UpdateProfileLine(MeasuredFeature hostFeature, double[] velocities)
        {
            // Stays true when no matching line is found, and a new line is then appended.
            var hasLine = true;
            for (var i = 0; i < _profileLines.Count; i++)
            {
                var pro = _profileLines[i];
                if ((pro.HostFeature == hostFeature))
                {
                    hasLine = false;
                    // ProfileLine is a struct, so the entry is replaced by index rather than
                    // edited in place.
                    _profileLines[i] = new ProfileLine { HostFeature = hostFeature, Velocities = velocities };
                    break;
                }
            }
            if (hasLine)
            {
                _profileLines.Add(new ProfileLine { HostFeature = hostFeature, Velocities = velocities });
            }
        }

        /// <summary>
        /// Takes the unit and every line from newInstance; the clear and the add run inside the
        /// scope of LockOnCollectionChanged.
        /// </summary>
        internal void CopyFrom(FlowVelocityProfile newInstance)
        {
            VelocityUnit = newInstance.VelocityUnit;
            using (_profileLines.LockOnCollectionChanged())
            {
                _profileLines.Clear();
                _profileLines.AddRange(newInstance.ProfileLines);
            }
        }

        /// <summary>
        /// Removes only the first matching line; if nothing matches, the list is unchanged.
        /// </summary>
        public void RemoveProfileLine(IMeasuredFeature hostFeature)
        {
            for (var i = 0; i < _profileLines.Count; i++)
            {
                if (_profileLines[i].HostFeature == hostFeature)
                {
                    _profileLines.RemoveAt(i);
                    return;
                }
            }
        }

        /// <summary>
        /// A null element gives null; otherwise a new instance is filled from the element using the
        /// given context.
        /// </summary>
        public static ISerializableData ToObject(object context, XmlElement xmlElement)
        {
            if (xmlElement != null)
            {
                var obj = new FlowVelocityProfile();
                obj.Initailize(xmlElement, context);
                return obj;
            }
            return null;
        }

        public string TypeName { get { return Id; } }

        /// <summary>
        /// Returns null for any object that is not a FlowVelocityProfile.
        /// </summary>
        public static XmlElement ToXml(ISerializableData obj, XmlDocument xmlDoc)
        {
            var temp = obj as FlowVelocityProfile;
            if (temp != null)
            {
                return temp.Serialize(xmlDoc);
            }
            return null;
        }

        public XmlElement Serialize(XmlDocument xmlDoc)
        {
            var element = xmlDoc.CreateElement("FlowVelocityProfile");
            element.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "TypeName", TypeName));
            element.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "Unit", VelocityUnit));
            foreach (var profile in _profileLines)
            {
                var lineElement = xmlDoc.CreateElement("Profile");
                lineElement.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc,
                    "FeatureId", profile.HostFeature.Guid));
                // Each value gets a trailing ';'. For example, {12.5, 30} becomes "12.5;30;", so
                // splitting on load yields a final empty item, which parsing then skips.
                var velocityBuilder = new StringBuilder();
                foreach (var velocity in profile.Velocities)
                {
                    velocityBuilder.Append(velocity.ToString(CultureInfo.InvariantCulture)).
                        Append(";");
                }
                lineElement.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc,
                    "Velocities", velocityBuilder.ToString()));
                element.AppendChild(lineElement);
            }
            return element;
        }

        public void Initailize(XmlElement xmlElement, object context)
        {
            // A missing Unit attribute falls back to Unit.None, not to the cm/s default set by the
            // constructor.
            VelocityUnit = xmlElement.ParseAttributeValue("Unit", Unit.None);
            _profileLines.Clear();
            // Without a MeasuredResults context, the list stays empty even if the XML has Profile
            // elements.
            var result = context as MeasureServiceImpl.MeasuredResults;
            if (result != null)
            {
                var measuredFeatures = new List<MeasuredFeature>();
                foreach (var fetus in result)
                {
                    foreach (var folder in fetus)
                    {
                        // Collects only StraightLineFeature items, from every folder of every
                        // fetus, as candidate hosts.
                        measuredFeatures.AddRange(folder.OfType<StraightLineFeature>().Select(feature => feature).Cast<MeasuredFeature>());
                    }
                }
                foreach (var lineNode in xmlElement.ChildNodes.OfType<XmlElement>())
                {
                    if (lineNode.Name == "Profile")
                    {
                        ParseLineNode(lineNode, measuredFeatures);
                    }
                }
            }
        }

        private void ParseLineNode(XmlElement lineNode,
            List<MeasuredFeature> features)
        {
            // A missing FeatureId parses to Guid.Empty, and the node is skipped.
            var featureId = lineNode.ParseAttributeValue("FeatureId", Guid.Empty);
            if (featureId != Guid.Empty)
            {
                var featureIndex = features.FindIndex(x => x.Guid == featureId);
                if (featureIndex != -1)
                {
                    var velocityString = lineNode.ParseAttributeValue("Velocities", string.Empty);
                    var velocities = new List<double>();
                    // Items that fail invariant-culture float parsing, including the trailing
                    // empty one, are dropped.
                    foreach (var velocityItem in velocityString.Split(';'))
                    {
                        double velocity;
                        var isVelocityItem = double.TryParse(velocityItem, System.Globalization.NumberStyles.Float, CultureInfo.InvariantCulture, out velocity);
                        if (isVelocityItem)
                        {
                            velocities.Add(velocity);
                        }
                    }
                    _profileLines.Add(new ProfileLine
                    {
                        HostFeature = features[featureIndex],
                        Velocities = velocities.ToArray()
                    });
                    // Because the matched feature is removed, a second Profile node with the same
                    // FeatureId finds no match and is ignored.
                    features.RemoveAt(featureIndex);
                }
            }
        }

    }
}
