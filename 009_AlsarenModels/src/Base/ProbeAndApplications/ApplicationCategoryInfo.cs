/*
 * Describes applications grouped into categories and reads and writes them as XML attributes
 * through XmlSerializer. A single ApplicationInfo can also be written and read through its own
 * element layout. ApplicationCategoryInfo holds a list of ApplicationInfo entries, and
 * UpdateApplications merges state from another list into that list by Id. The merge relies on
 * ApplicationInfo.CopyFrom plus explicit copies of the flags CopyFrom leaves out. ToXmlText writes
 * an "ApplicationInfo_V1.0" element that ReloadFrom reads back, and ReloadFrom also accepts older
 * layouts. Identifiers resolve through SystemHQId, OriginalId and Id, and the species is inferred
 * from the Id text.
 */
namespace Alsaren.Models.Base.ProbeAndApplications
{
    #region using

    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Xml.Serialization;
    using System.Xml;
    using JetBrains.Annotations;

    #endregion using

    #region Public Classes

    public class ApplicationCategoryInfo
    {
        #region Public Constructors

        #endregion Public Constructors

        #region Public Properties

        [XmlAttribute("id")]
        public string Id
        {
            get;
            set;
        }

        [XmlAttribute("name")]
        public string Name
        {
            get;
            set;
        }

        [XmlAttribute("default")]
        public string DefaultApp
        {
            get;
            set;
        }

        [XmlAttribute("sequence")]
        public string Sequence
        {
            get;
            set;
        }

        /// <summary>
        /// Serialized as an Applications element holding one App element per entry. Clone and
        /// UpdateApplications iterate this list directly, so it must be non-null when they run.
        /// </summary>
        [XmlArray("Applications")]
        [XmlArrayItem("App", typeof (ApplicationInfo))]
        public List<ApplicationInfo> Applications
        {
            get;
            set;
        }

        /// <summary>
        /// DefaultValue(false) makes XmlSerializer omit the attribute when the value is false, and
        /// a missing attribute reads back as false; Particular below works the same way.
        /// </summary>
        [XmlAttribute("userDefine")]
        [DefaultValue(false)]
        public bool IsUserDefined
        {
            get;
            set;
        }

        [XmlAttribute("particular")]
        [DefaultValue(false)]
        public bool Particular
        {
            get;
            set;
        }

        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// Deep copy: each application is copied through ApplicationInfo.Clone into a fresh list,
        /// so changing the copy's entries leaves this category's entries untouched.
        /// </summary>
        public ApplicationCategoryInfo Clone()
        {
            var newObj = new ApplicationCategoryInfo
            {
                Id = Id,
                Name = Name,
                IsUserDefined = IsUserDefined,
                Particular = Particular,
                Sequence = Sequence,
                Applications = new List<ApplicationInfo>()
            };
            foreach (var name in Applications)
            {
                var targetName = name.Clone();
                newObj.Applications.Add(targetName);
            }
            return newObj;
        }

        /// <summary>
        /// GetHashCode is not overridden here, so the number tells apart two category instances
        /// that share a name and Id.
        /// </summary>
        public override string ToString()
        {
            return $"CatName:{Name} CatId:{Id} HashCode:{GetHashCode()}";
        }

        /// <summary>
        /// Merges state from srcApplications into this category's entries by Id; source entries
        /// with no match here are ignored. Example: the source holds a preferred A only, and this
        /// list holds A and a user-defined B. A takes all of the source A's state, and B is
        /// disabled, hidden and loses preferred because the source already has a preferred entry.
        /// </summary>
        public void UpdateApplications([NotNull] List<ApplicationInfo> srcApplications, string defaultApplication)
        {
            foreach (var desApp in Applications)
            {
                // If the source repeats an Id, the first match wins.
                var fit = srcApplications.FirstOrDefault(x => x.Id == desApp.Id);
                // Gives the same value on each pass because it depends only on the source list.
                // When the source has no preferred entry, a non-matching entry whose name equals
                // defaultApplication becomes preferred.
                var existPreferredApp = srcApplications.Any(x => x.IsPreferred);
                if (fit != null)
                {
                    // CopyFrom leaves out Id and the enabled, hidden, renamed and blank flags, so
                    // the lines below copy those flags separately.
                    desApp.CopyFrom(fit);
                    desApp.IsBlank = fit.IsBlank;
                    desApp.IsEnabled = fit.IsEnabled;
                    desApp.IsEnabledChanged = fit.IsEnabledChanged;
                    desApp.IsHidden = fit.IsHidden;
                    desApp.IsPreferred = fit.IsPreferred;
                    desApp.IsRenamed = fit.IsRenamed;
                    desApp.IsReserved = fit.IsReserved;
                }
                else
                {
                    // A user-defined entry missing from the source is switched off and hidden
                    // rather than removed.
                    if (desApp.IsUserDefined)
                    {
                        desApp.IsEnabled = false;
                        desApp.IsHidden = true;
                    }
                    if (existPreferredApp)
                    {
                        desApp.IsPreferred = false;
                    }
                    else
                    {
                        // Compares against Name, which falls back to Id when no name is set. If
                        // neither branch assigns, IsPreferred keeps its current value.
                        if (desApp.Name == defaultApplication)
                        {
                            desApp.IsPreferred = true;
                        }
                    }
                }
            }
        }

        #endregion Public Methods

        /// <summary>
        /// The expression-bodied getter builds a new instance on each read, so two reads are never
        /// the same object and changes to one do not carry over.
        /// </summary>
        public static ApplicationCategoryInfo Unknown => new ApplicationCategoryInfo {Name = "Unknown", Id = "Unknown"};
    }

    /// <summary>
    /// Besides its XmlSerializer attributes, this class has its own element format through
    /// ToXmlText and ReloadFrom.
    /// </summary>
    [Serializable]
    public class ApplicationInfo
    {
        public const string UserDefinedAppName = "Others";

        public const string UserDefinedCategoryName = "User Defined";

        private string _name;

        private string _categoryName;

        /// <summary>
        /// Back-reference set only by SetCategory. Category has no setter, so XmlSerializer does
        /// not write it.
        /// </summary>
        private ApplicationCategoryInfo _category;

        #region Public Events

#pragma warning disable 0067
        /// <summary>
        /// NonSerialized on the backing field keeps the handlers subscribed to NameChanged out of
        /// binary serialization.
        /// </summary>
        [field: NonSerialized]
        public event EventHandler NameChanged;

#pragma warning restore 0067
        #endregion Public Events

        #region Public Properties

        [XmlAttribute("category")]
        public string CategoryName
        {
            get
            {
                return _categoryName;
            }
            // Null is stored as empty, so after any assignment the getter never returns null.
            // Before the first assignment it still returns null.
            set
            {
                _categoryName = value;
                if (_categoryName == null)
                {
                    _categoryName = string.Empty;
                }
            }
        }

        [XmlAttribute("id")]
        public string Id //模式英文编码（文件名）
        {
            get;
            set;
        }

        [XmlIgnore]
        public bool IsReserved
        {
            get;
            set;
        }

        [XmlAttribute("supportPresetIIRename")]
        public bool SupportPresetIIRename
        {
            get;
            set;
        }

        [XmlAttribute("userDefine")]
        [DefaultValue(false)]
        public bool IsUserDefined
        {
            get;
            set;
        }

        [XmlAttribute("name")]
        public string  Name //模式名称
        {
            // An unset or empty name reads as Id; for example, a null _name with Id "X" gives "X".
            // CopyFrom and ToXmlText read through this getter, so in that case they pass on the Id
            // as the name.
            get
            {
                if (string.IsNullOrEmpty(_name))
                {
                    return Id;
                }

                return _name;
            }
            set
            {
                // Assigning the same value raises no event. Assigning null over a name raises
                // NameChanged, and the getter then returns Id.
                if (_name != value)
                {
                    _name = value;
                    OnNameChanged();
                }
            }
        }

        [XmlAttribute("original")]
        [DefaultValue("")]
        public string OriginalId
        {
            get;
            set;
        }

        [XmlIgnore]
        public string ProbeName
        {
            get;
            set;
        }

        [XmlAttribute("preferred")]
        [DefaultValue(false)]
        public bool IsPreferred
        {
            get;
            set;
        }

        [XmlAttribute("hidden")]
        [DefaultValue(false)]
        public bool IsHidden
        {
            get;
            set;
        }

        /// <summary>
        /// 是否已经开启添加使用（IsBlank为true才判断该属性）
        /// </summary>
        [XmlAttribute("enabled")]
        [DefaultValue(true)]
        public bool IsEnabled
        {
            get;
            set;
        }

        [XmlIgnore]
        public bool IsEnabledChanged
        {
            get;
            set;
        }

        /// <summary>
        /// Built anew on each read, like the category's Unknown, so callers can change the result
        /// without affecting later reads.
        /// </summary>
        public static ApplicationInfo Unknown => new ApplicationInfo
        {
            Name = "Unknown",
            Id = "Unknown",
            OriginalId = "Unknown",
            CategoryName = "Unknown",
            IsEnabled = true
        };

        /// <summary>
        /// 是否被改名
        /// </summary>
        [XmlAttribute("renamed")]
        [DefaultValue(false)]
        public bool IsRenamed
        {
            get;
            set;
        }

        /// <summary>
        /// 模板内部属性
        /// </summary>
        [XmlIgnore]
        public bool IsBlank
        {
            get;
            set;
        }

        /// <summary>
        /// 模板内部属性
        /// </summary>
        [XmlIgnore]
        public Infrastructure.ResourceDefPriorityEnum Priority
        {
            get;
            set;
        }
        
        [XmlAttribute("systemHq")]
        [DefaultValue("")]
        public string SystemHQId
        {
            get;
            set;
        }
        
        [XmlAttribute("group")]
        [DefaultValue("")]
        public string GroupId
        {
            get;
            set;
        }

        #endregion Public Properties

        #region Public Constructors

        /// <summary>
        /// IsEnabled true and empty SystemHQId and GroupId match their DefaultValue attributes.
        /// XmlSerializer omits attributes equal to those defaults, so reading such a document gives
        /// back these constructor values. OriginalId is left null here, and Verify turns it into
        /// empty.
        /// </summary>
        public ApplicationInfo()
        {
            IsEnabled = true;
            SystemHQId = string.Empty;
            GroupId = string.Empty;
        }

        #endregion Public Constructors

        #region Public Methods

        public static ApplicationInfo Create()
        {
            return new ApplicationInfo();
        }

        /// <summary>
        /// Unlike the parameterless form, this marks the entry as reserved.
        /// </summary>
        public static ApplicationInfo Create(string id, string name, string category)
        {
            return new ApplicationInfo
            {
                Id = id,
                Name = name,
                CategoryName = category,
                IsReserved = true
            };
        }

        /// <summary>
        /// Raised only from the Name setter, and only after the value actually changes.
        /// </summary>
        private void OnNameChanged()
        {
            NameChanged?.Invoke(this, EventArgs.Empty);
        }

        public override string ToString()
        {
            return $"AppName:{Name} AppId:{Id} HashCode:{GetHashCode()} Cat:{CategoryName} refId:{OriginalId} systemHq:{SystemHQId}";
        }
        #endregion Public Methods

        public void SetCategory(ApplicationCategoryInfo category)
        {
            _category = category;
        }

        public ApplicationCategoryInfo Category => _category;

        /// <summary>
        /// Order of preference: SystemHQId, then OriginalId, then Id. An empty string counts as
        /// absent at each step.
        /// </summary>
        /// <summary>
        /// Case-insensitive substring match of the Id against SpeciesMap names; the first entry
        /// found wins, and NotSelected is returned when none match.
        /// </summary>
        public Mode.Interfaces.SpeciesType GetSpecies()
        {
            // Example: Id "test_feline_1" upper-cases to "TEST_FELINE_1", which contains "FELINE",
            // so the result is Feline. Id must be non-null, because ToUpper is called on it.
            var speciesType = Mode.Interfaces.SpeciesType.NotSelected;
            foreach (KeyValuePair<Mode.Interfaces.SpeciesType, string> pair in SpeciesMap)
            {
                if (Id.ToUpper().IndexOf(pair.Value.ToUpper(), StringComparison.Ordinal) >= 0)
                {
                    speciesType = pair.Key;
                    break;
                }
            }
            return speciesType;
        }

        /// <summary>
        /// Example: SystemHQId "", OriginalId "" and Id "P1" give "P1". OriginalId "P0" with an
        /// empty SystemHQId gives "P0".
        /// </summary>
        public string GetNativeIdentifier()
        {
            if (!string.IsNullOrEmpty(SystemHQId))
            {
                return SystemHQId;
            }
            return GetFactoryPresetIdentifier();
        }

        /// <summary>
        /// Ignores SystemHQId, so it returns OriginalId or Id even when a SystemHQId is set.
        /// </summary>
        public string GetFactoryPresetIdentifier()
        {
            return string.IsNullOrEmpty(OriginalId) ? Id : OriginalId;
        }

        public void ReloadFrom(System.IO.Stream stream)
        {
            var doc = new System.Xml.XmlDocument();
            // With no resolver, external DTDs or entities referenced by the document are not
            // fetched while loading.
            doc.XmlResolver = null;
            doc.Load(stream);
            var root = doc.DocumentElement;
            ReloadFrom(root);
        }

        public void ReloadFrom(XmlElement element)
        {
            // A null element leaves the object unchanged.
            if (element != null)
            {
                // Reads the layout that ToXmlText writes. The five attributes read directly must
                // be present, or indexing returns null and .Value throws. Convert.ToBoolean
                // accepts the "True"/"False" text that bool.ToString produces.
                if (element.Name == "ApplicationInfo_V1.0") {
                    CategoryName = element.Attributes["CategoryName"].Value;
                    Id = element.Attributes["Id"].Value;
                    Name = element.Attributes["Name"].Value;
                    IsReserved = Convert.ToBoolean(element.Attributes["IsReserved"].Value);
                    IsUserDefined = Convert.ToBoolean(element.Attributes["IsUserDefined"].Value);
                    // Optional attributes are written only when non-empty. When one is absent, the
                    // current property value is kept rather than cleared.
                    var originalIdAttribute = element.Attributes["OriginalId"];
                    if (originalIdAttribute != null) {
                        OriginalId = originalIdAttribute.Value;
                    }
                    var probeNameAttribute = element.Attributes["ProbeName"];
                    if (probeNameAttribute != null) {
                        ProbeName = probeNameAttribute.Value;
                    }
                    var systemHqAttribute = element.Attributes["SystemHQId"];
                    if (systemHqAttribute != null) {
                        SystemHQId = systemHqAttribute.Value;
                    }
                    var groupIdAttribute = element.Attributes["group"];
                    if (groupIdAttribute != null) {
                        GroupId = groupIdAttribute.Value;
                    }
                }
                else {
                    // Any other element name is read as an older layout.
                    RetrieveOldFormattedApplication(element);
                }
            }
        }

        public void ToXmlText(System.IO.Stream stream)
        {
            // Writes UTF-16 text. The writer is flushed but not closed, so the stream stays open
            // for the caller.
            System.Xml.XmlTextWriter writer = new System.Xml.XmlTextWriter(stream, System.Text.Encoding.Unicode);
            writer.WriteStartElement("ApplicationInfo_V1.0");
            writer.WriteAttributeString("CategoryName", CategoryName);
            writer.WriteAttributeString("Id", Id);
            writer.WriteAttributeString("Name", Name);
            writer.WriteAttributeString("IsReserved", IsReserved.ToString());
            writer.WriteAttributeString("IsUserDefined", IsUserDefined.ToString());
            // Null and empty optional values are left out. ReloadFrom then keeps whatever the
            // target object already held for those values.
            if (!string.IsNullOrEmpty(OriginalId))
            {
                writer.WriteAttributeString("OriginalId", OriginalId);
            }
            if (!string.IsNullOrEmpty(ProbeName))
            {
                writer.WriteAttributeString("ProbeName", ProbeName);
            }
            if (!string.IsNullOrEmpty(SystemHQId))
            {
                writer.WriteAttributeString("SystemHQId", SystemHQId);
            }
            if (!string.IsNullOrEmpty(GroupId))
            {
                writer.WriteAttributeString("group", GroupId);
            }

            writer.WriteEndElement();
            // Pushes the buffered text into the stream, since the writer itself is never closed.
            writer.Flush();
        }

        /// <summary>
        /// Every older layout takes CategoryName from a child element. First throws
        /// InvalidOperationException when that child is missing.
        /// </summary>
        private void RetrieveOldFormattedApplication(XmlElement element)
        {

            CategoryName = element.ChildNodes.OfType<XmlElement>().First(x => x.Name == "CategoryName").InnerText;
            var name = element.Attributes["name"];
            // In this layout, name and id are attributes on the element itself, so id must be
            // present too.
            if (name != null) {//new version
                Name = element.Attributes["name"].Value;
                Id = element.Attributes["id"].Value;
            }
            else {
                XmlElement appInfoElem = null;
                // An ActiveApplicationInfo element wraps an ApplicationInfo child, while a bare
                // ApplicationInfo element holds Name and Id children directly. Any other element
                // name leaves Name and Id unchanged.
                if (element.Name == "ActiveApplicationInfo") {
                    appInfoElem = element.ChildNodes.OfType<XmlElement>().First(x => x.Name == "ApplicationInfo");
                } else if (element.Name == "ApplicationInfo") {
                    appInfoElem = element;
                }
                if (appInfoElem != null) {
                    Name = appInfoElem.ChildNodes.OfType<XmlElement>().First(x => x.Name == "Name").InnerText;
                    Id = appInfoElem.ChildNodes.OfType<XmlElement>().First(x => x.Name == "Id").InnerText;
                }
            }
        }

        /// <summary>
        /// Replaces null with empty in the three identifier fields to match their DefaultValue("").
        /// OriginalId needs this most, because the constructor leaves it null.
        /// </summary>
        public void Verify()
        {
            OriginalId = OriginalId ?? string.Empty;
            SystemHQId = SystemHQId ?? string.Empty;
            GroupId = GroupId ?? string.Empty;
        }

        /// <summary>
        /// Id, IsHidden, IsEnabled, IsEnabledChanged, IsRenamed, IsBlank, Priority and the category
        /// link are not copied. Name is read through its getter, so a source without its own name
        /// passes on its Id as the name, and the assignment may raise NameChanged here.
        /// </summary>
        public void CopyFrom(ApplicationInfo source)
        {
            if (source == null)
                throw new ArgumentNullException(nameof(source));
            CategoryName = source.CategoryName;
            IsUserDefined = source.IsUserDefined;
            IsReserved = source.IsReserved;
            ProbeName = source.ProbeName;
            Name = source.Name;
            OriginalId = source.OriginalId;
            IsPreferred = source.IsPreferred;
            SystemHQId = source.SystemHQId;
            GroupId = source.GroupId;
            SupportPresetIIRename = source.SupportPresetIIRename;
        }

        public ApplicationInfo Clone()
        {
            // The clone starts from constructor values, so it has IsEnabled true and IsHidden and
            // IsRenamed false, whatever the source holds. Only the fields CopyFrom copies, plus
            // Id, carry over.
            var newObj = new ApplicationInfo();
            newObj.CopyFrom(this);
            newObj.Id = Id; // make sure CopyFrom will not copy it
            return newObj;
        }

        /// <summary>
        /// Shared by all instances and publicly assignable. Adding an entry here extends what
        /// GetSpecies can detect without any other change.
        /// </summary>
        public static IDictionary<Mode.Interfaces.SpeciesType, string> SpeciesMap = new Dictionary<Mode.Interfaces.SpeciesType, string>{
            {Mode.Interfaces.SpeciesType.Canine, "Canine"},
            {Mode.Interfaces.SpeciesType.Feline, "Feline"},
            {Mode.Interfaces.SpeciesType.Equine, "Equine"},
            {Mode.Interfaces.SpeciesType.Bovine, "Bovine"},
            {Mode.Interfaces.SpeciesType.Ovine, "Ovine"},
            {Mode.Interfaces.SpeciesType.Swine, "Swine"},
        };
    }

    #endregion Public Classes
}
