/*
 * Represents an application entry that XmlSerializer reads and writes through its attributes. It
 * also has a hand-written format: ToXmlText writes an ApplicationInfo_V1.0 element, and ReloadFrom
 * reads that format back or falls back to older layouts. The display Name falls back to Id,
 * NameChanged fires only on a real change, and GetSpecies derives a species by searching Id for
 * the names in SpeciesMap.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using Alsaren.Mode.Interfaces;

namespace Alsaren.Models.Base.ProbeAndApplications
{
    public class ApplicationInfo
    {
        private string _categoryName;

        private string _name;

        /// <summary>
        ///     Fired when <see cref="Name" /> changed
        /// </summary>
        public event EventHandler NameChanged;

        [XmlAttribute("category")]
        public string CategoryName
        {
            get { return _categoryName; }
            set
            {
                // A null value is stored as an empty string, so the getter never returns null once
                // the property has been set; before any set it returns null.
                _categoryName = value;

                if (_categoryName == null)
                {
                    _categoryName = string.Empty;
                }
            }
        }

        [XmlAttribute("id")]
        public string Id { get; set; }

        /// <summary>
        ///     Indicate whether this application is a reserved
        /// </summary>
        [XmlIgnore]
        public bool IsReserved { get; set; }

        /// <summary>
        ///     Indicate whether the application is user defined
        /// </summary>
        [XmlAttribute("userDefine")]
        [DefaultValue(false)]
        public bool IsUserDefined { get; set; }

        /// <summary>
        ///     Name for display
        /// </summary>
        [XmlAttribute("name")]
        public string Name
        {
            // Falls back to Id when no name is stored; for example, Id "Abd" with no name gives
            // "Abd".
            get { return string.IsNullOrEmpty(_name) ? Id : _name; }

            set
            {
                // The comparison uses the stored field, not the getter, so setting a value equal
                // to Id still raises NameChanged when no name was stored.
                if (_name != value)
                {
                    _name = value;
                    OnNameChanged();
                }
            }
        }

        /// <summary>
        ///     Applications which have none empty ReferenceId indicate tat this application is renamed form others
        /// </summary>
        [XmlAttribute("original")]
        [DefaultValue("")]
        public string OriginalId { get; set; }

        /// <summary>
        ///     Associated probe name of this application
        /// </summary>
        [XmlIgnore]
        public string ProbeName { get; set; }

        /// <summary>
        ///     Application is preferred, will not change despite different patient is selected
        /// </summary>
        [XmlAttribute("preferred")]
        public bool IsPreferred { get; set; }

        /// <summary>
        ///     Identify this app is hidden or not. does not impact to if this app is deleted or not.
        /// </summary>
        [XmlAttribute("hidden")]
        public bool IsHidden { get; set; }

        /// <summary>
        ///     Pre-defined Species
        /// </summary>
        public static IDictionary<SpeciesType, string> SpeciesMap = new Dictionary<SpeciesType, string>
        {
            {SpeciesType.Bovine, "Bovine"},
            {SpeciesType.Canine, "Canine"},
            {SpeciesType.Equine, "Equine"},
            {SpeciesType.Feline, "Feline"},
            {SpeciesType.Ovine, "Ovine"},
            {SpeciesType.Swine, "Swine"}
        };

        public static ApplicationInfo Unknown
        {
            // Each access builds a new instance, so callers may modify the result without
            // affecting other callers.
            get { return new ApplicationInfo {Name = "Unknown", Id = "Unknown", OriginalId = "Unknown", CategoryName = "Unknown"}; }
        }

        [XmlAttribute("renamed")]
        [DefaultValue(false)]
        public bool IsRenamed
        {
            get;
            set;
        }

        public const string UserDefinedAppName = "Others";

        public const string UserDefinedCategoryName = "User Defined";

        private void OnNameChanged()
        {
            // Copying the delegate before the null check means a handler that unsubscribes between
            // the check and the call cannot cause a null invocation.
            EventHandler e = NameChanged;

            if (e != null)
            {
                e(this, EventArgs.Empty);
            }
        }

        public override string ToString()
        {
            // The class does not override GetHashCode, so the hash code distinguishes instances
            // whose fields are otherwise identical.
            return string.Format("AppName:{0} AppId:{1} HashCode:{2} Cat:{3} refId:{4}",
                Name, Id, GetHashCode(), CategoryName, OriginalId);
        }

        public string GetNativeIdentifier()
        {
            // A renamed entry with OriginalId "Cardiac" and Id "MyCardiac" gives "Cardiac"; a null
            // or empty OriginalId gives Id.
            return string.IsNullOrEmpty(OriginalId) ? Id : OriginalId;
        }

        public SpeciesType GetSpecies()
        {
            // Stays NotSelected when no entry matches. A null Id throws NullReferenceException.
            SpeciesType speciesType = SpeciesType.NotSelected;

            foreach (KeyValuePair<SpeciesType, string> pair in ApplicationInfo.SpeciesMap)
            {
                // Case-insensitive substring test, so Id "CanineAbdomen" gives Canine. The first
                // matching entry in dictionary enumeration order wins.
                if (Id.ToUpper().IndexOf(pair.Value.ToUpper(), StringComparison.Ordinal) >= 0)
                {
                    speciesType = pair.Key;
                    break;
                }
            }
        
            return speciesType;
        }

        public void ReloadFrom(Stream stream)
        {
            var doc = new XmlDocument();
            // Clearing the resolver stops the loader from fetching external resources that the
            // document references.
            doc.XmlResolver = null;
            doc.Load(stream);

            XmlElement root = doc.DocumentElement;

            if (root != null)
            {
                // The root element name selects the format: the versioned layout written by
                // ToXmlText, or any other name for the older layouts.
                if (root.Name == "ApplicationInfo_V1.0")
                {
                    // These five attributes are required: a missing one throws
                    // NullReferenceException. The booleans are parsed from the "True"/"False" text
                    // that ToXmlText writes.
                    CategoryName = root.Attributes["CategoryName"].Value;
                    Id = root.Attributes["Id"].Value;
                    Name = root.Attributes["Name"].Value;
                    IsReserved = Convert.ToBoolean(root.Attributes["IsReserved"].Value);
                    IsUserDefined = Convert.ToBoolean(root.Attributes["IsUserDefined"].Value);

                    // OriginalId and ProbeName are optional, matching ToXmlText, which omits them
                    // when empty. When absent, the current values are kept, not cleared.
                    XmlAttribute attribute = root.Attributes["OriginalId"];

                    if (attribute != null)
                    {
                        OriginalId = attribute.Value;
                    }

                    attribute = root.Attributes["ProbeName"];

                    if (attribute != null)
                    {
                        ProbeName = attribute.Value;
                    }
                }
                else
                {
                    RetrieveOldFormattedApplication(root);
                }
            }
        }

        public void ToXmlText(Stream stream)
        {
            // Writes UTF-16 with no XML declaration. The writer is flushed but not closed, so the
            // caller's stream stays open.
            var writer = new XmlTextWriter(stream, System.Text.Encoding.Unicode);
            writer.WriteStartElement("ApplicationInfo_V1.0");

            writer.WriteAttributeString("CategoryName", CategoryName);
            writer.WriteAttributeString("Id", Id);
            // Writes the Name getter, so an entry without a stored name is saved with its Id as
            // Name.
            writer.WriteAttributeString("Name", Name);
            writer.WriteAttributeString("IsReserved", IsReserved.ToString());
            writer.WriteAttributeString("IsUserDefined", IsUserDefined.ToString());

            if (!string.IsNullOrEmpty(OriginalId))
            {
                writer.WriteAttributeString("OriginalId", OriginalId);
            }

            if (!string.IsNullOrEmpty(ProbeName))
            {
                writer.WriteAttributeString("ProbeName", ProbeName);
            }

            writer.WriteEndElement();
            writer.Flush();
        }

        private void RetrieveOldFormattedApplication(XmlElement element)
        {
            // Every older layout carries CategoryName as a child element. First throws
            // InvalidOperationException if that child is missing.
            CategoryName =
                element.ChildNodes.OfType<XmlElement>().First(x => x.Name == "CategoryName").InnerText;

            // If the root has a name attribute, Name and Id come from attributes, and the id
            // attribute must then exist.
            XmlAttribute attribute = element.Attributes["name"];

            if (attribute != null)
            {
                Name = element.Attributes["name"].Value;
                Id = element.Attributes["id"].Value;
            }
            else
            {
                XmlElement childElement = null;

                // ActiveApplicationInfo wraps an ApplicationInfo child, while ApplicationInfo
                // holds the values itself. Any other root name leaves Name and Id unchanged.
                if (element.Name == "ActiveApplicationInfo")
                {
                    childElement = element.ChildNodes.OfType<XmlElement>().First(x => x.Name == "ApplicationInfo");
                }
                else if (element.Name == "ApplicationInfo")
                {
                    childElement = element;
                }

                if (childElement != null)
                {
                    // Name and Id are read from the text of child elements.
                    Name = childElement.ChildNodes.OfType<XmlElement>().First(x => x.Name == "Name").InnerText;
                    Id = childElement.ChildNodes.OfType<XmlElement>().First(x => x.Name == "Id").InnerText;
                }
            }
        }
    }
}
