/*
 * Writes and reads the adorners attached to a scan image as XML, grouped under the image itself,
 * under named visuals and under named areas of those visuals. Adorner types are registered once in
 * a static list that maps an XML type name to a CLR type plus text converters for its properties.
 * Saving runs Start, then Add for each adorner to fill an AdornerTree, then End to turn the tree
 * into the XmlDocument, then Save. Load rebuilds the tree from a file, recreating adorners through
 * their registered types and handing them their parsed properties.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using Alsaren.Infrastructure;
using Alsaren.Models.Base.Visuals;

namespace Alsaren.Models.Base.Persistence {
    public class AdornerSerializer {

        #region Static

        /// <summary>
        /// Shared by every serializer instance; duplicate registrations are kept, and lookups
        /// return the first match in registration order.
        /// </summary>
        private static readonly IList<AdornerTypeInfo> AdornerTypeInfos = new List<AdornerTypeInfo>();

        /// <summary>
        /// One registration: the name stored in the Type attribute, the CLR type created on load,
        /// and the converters that turn property values into attribute text and back.
        /// </summary>
        public class AdornerTypeInfo {
            public string TypeName { get; private set; }

            public Type Type { get; private set; }

            public Func<string, object, string> PropertyToString { get; private set; }

            public Func<string, string, object> StringToProperty { get; private set; }

            public AdornerTypeInfo(string typeName, Type type, Func<string, object, string> propertyToString, Func<string, string, object> stringToProperty) {
                this.StringToProperty = stringToProperty;
                this.PropertyToString = propertyToString;
                this.Type = type;
                this.TypeName = typeName;
            }
        }

        public static void RegisterAdornerType(string typeName, Type type, Func<string, object, string> propertyToString, Func<string, string, object> stringToProperty) {
            // Nothing checks for an existing entry, so a registration repeating an earlier name is
            // never returned by the name lookup.
            AdornerTypeInfos.Add(new AdornerTypeInfo(typeName, type, propertyToString, stringToProperty));
        }

        public static AdornerTypeInfo GetAdornerTypeInfo(string typeName) {
            return AdornerTypeInfos.FirstOrDefault(x => x.TypeName == typeName);
        }

        public static AdornerTypeInfo GetAdornerTypeInfo(Type type) {
            // Matches the exact type, a base class or an implemented interface, so if a base class
            // is registered before its subclass, looking up the subclass returns the base class
            // entry.
            return AdornerTypeInfos.FirstOrDefault(x => x.Type == type || type.IsSubclassOf(x.Type) || type.GetInterfaces().Contains(x.Type));
        }

        #endregion

        #region Private fields

        /// <summary>
        /// These names form the file format: files written with different names no longer load.
        /// </summary>
        private const string SCANIMAGENODENAME = "ScanImage";
        private const string VISUALNODENAME = "Visual";
        private const string VISUALAREANODENAME = "VisualArea";
        private const string ADORNERNODENAME = "Adorner";
        private const string ADORNERTYPEATTRIBUTE = "Type";
        private const string PROPERTYNAMEATTRIBUTE = "PropertyName";

        #endregion

        #region Private properties
        /// <summary>
        /// Created by Start or Load; End fills it and Save writes it, so Start or Load has to come
        /// first.
        /// </summary>
        private XmlDocument _document;
        #endregion Private properties

        #region Properties
        /// <summary>
        /// Also replaced by Start and Load; Add fills it and End reads it.
        /// </summary>
        public AdornerTree AdornerTree { get; private set; }
        #endregion Properties

        #region Private methods

        /// <summary>
        /// Writes each property of the owner onto parentNode: plain values become attributes named
        /// after the property, with text from AdornerProperty.ToString, while a value that is a
        /// list of owners becomes child Adorner elements tagged with PropertyName and filled by
        /// recursion. For example a property Points holding two owners yields two Adorner children
        /// with PropertyName set to Points.
        /// </summary>
        private void CreateAdornerNode(XmlNode parentNode, AdornerPropertyOwner adornerPropertyOwner) {
            foreach (var adornerProperty in adornerPropertyOwner.Properties) {
                if(adornerProperty.Value is IList<AdornerPropertyOwner>) {
                    foreach (var adornerPropertyOwner2 in (IList<AdornerPropertyOwner>)adornerProperty.Value) {
                        var adornerNode = _document.CreateElement(ADORNERNODENAME);
                        var propertyNameAttribute = _document.CreateAttribute(PROPERTYNAMEATTRIBUTE);
                        propertyNameAttribute.Value = adornerProperty.Name;
                        adornerNode.Attributes.Append(propertyNameAttribute);

                        CreateAdornerNode(adornerNode, adornerPropertyOwner2);
                        // Each nested owner is written to its own Adorner element.
                        parentNode.AppendChild(adornerNode);
                    }
                } else {
                    // The property name is used as the XML attribute name, so it has to be a valid
                    // XML name.
                    var propertyAttribute = _document.CreateAttribute(adornerProperty.Name);
                    propertyAttribute.Value = adornerProperty.ToString();
                    if(parentNode.Attributes != null) {
                        parentNode.Attributes.Append(propertyAttribute);
                    }
                }
            }
        }

        /// <summary>
        /// Resolves the registered type for one Adorner element from its Type attribute; a missing
        /// attribute or an unregistered name is logged and yields null, which Load treats as a
        /// signal to skip the element.
        /// </summary>
        private AdornerTypeInfo GetAdornerTypeInfo(XmlNode adornerNode) {
            if(adornerNode == null) throw new ArgumentNullException("adornerNode");
            if(adornerNode.Attributes == null) {
                Logger.WriteLineWarning("No attribute in node {0}", adornerNode);
                return null;
            }
            var typeAttribute = adornerNode.Attributes[ADORNERTYPEATTRIBUTE];
            if(typeAttribute == null) {
                Logger.WriteLineWarning("No type attribute in node {0}", adornerNode);
                return null;
            }
            var typeName = typeAttribute.Value;
            var adornerTypeInfo = GetAdornerTypeInfo(typeName);
            if(adornerTypeInfo == null) {
                Logger.WriteLineWarning("No typeinfo of {0}", typeName);
                return null;
            }
            return adornerTypeInfo;
        }

        private IAdorner GetAdorner(Type type, AdornerPropertyCollection adornerPropertyCollection) {
            // The true argument lets a non-public parameterless constructor be used; a type that
            // does not implement IAdorner gives null, and the caller then skips it.
            var adorner = Activator.CreateInstance(type, true) as IAdorner;
            if(adorner != null) {
                var adornerBase = adorner as IAdornerEntry;
                if(adornerBase != null) {
                    // IsReplayed is set before SetAdornerProperties runs.
                    adornerBase.IsReplayed = true;
                }
                var serializableAdorner = adorner as ISerializableAdorner;
                if(serializableAdorner != null) {
                    // The adorner receives the parsed values as a list; types without
                    // ISerializableAdorner are returned without their stored properties.
                    var properties = adornerPropertyCollection.ToList();
                    serializableAdorner.SetAdornerProperties(properties);
                }
            }
            return adorner;
        }


        /// <summary>
        /// Turns every attribute except Type into a property, parsed by the type's
        /// StringToProperty; with no converter registered, the value stays the attribute string.
        /// </summary>
        private AdornerPropertyCollection GetAdornerPropertyCollection(AdornerTypeInfo adornerTypeInfo, XmlNode adornerNode)
        {
            if (adornerNode.Attributes == null)
            {
                Logger.WriteLineWarning("No attribute in node {0}", adornerNode);
                return null;
            }
            var adornerPropertyCollection = new AdornerPropertyCollection();
            foreach(XmlAttribute attribute in
                from attribute in adornerNode.Attributes.Cast<XmlAttribute>()
                where attribute.Name != ADORNERTYPEATTRIBUTE
                select attribute)
            {
                adornerPropertyCollection.Add(new AdornerPropertyForDeserializer(attribute.Name, attribute.Value, adornerTypeInfo.StringToProperty));
            }
            return adornerPropertyCollection;
        }

        #endregion Private methods

        #region Public methods

        /// <summary>
        /// Begins a save session with an empty document and tree, discarding anything from an
        /// earlier Start or Load.
        /// </summary>
        public void Start() {
            this._document = new XmlDocument();
            this.AdornerTree = new AdornerTree();
        }


        /// <summary>
        /// Both names empty places the adorner on the scan image, a visual name alone places it on
        /// that visual, and both names place it on that visual's area, creating missing visual and
        /// area nodes on the way. An area name without a visual name matches none of the cases and
        /// stores nothing.
        /// </summary>
        public void Add(string visualName, string visualAreaName, IAdorner adorner) {
            if(adorner == null) throw new ArgumentNullException("adorner");

            // Adorners that cannot report their properties are logged and left out of the file.
            var serializableAdorner = adorner as ISerializableAdorner;
            if(serializableAdorner == null) {
                Logger.WriteLineWarning("The adorner-{0} doesn't implement the GetAdornerProperties method", adorner.GetType().Name);
                return;
            }

            // The lookup uses the adorner's TypeName, so a matching registration must exist; the
            // registered TypeName, not the adorner's, is what End writes into the Type attribute.
            var adornerTypeInfo = GetAdornerTypeInfo(serializableAdorner.TypeName);
            if(adornerTypeInfo == null) {
                Logger.WriteLineWarning("Can not find the type info of {0}");
                return;
            }
            string typeName = adornerTypeInfo.TypeName;

            var adornerPropertyCollection = new AdornerPropertyCollection();
            // A null or empty property list still produces an owner, which End writes as an
            // Adorner element carrying only its Type.
            var properties = serializableAdorner.GetAdornerProperties();
            if(properties != null && properties.Count > 0) {
                foreach(var property in properties) {
                    // Add throws if the adorner reports two properties with the same name.
                    adornerPropertyCollection.Add(property);
                }
            }
            var adornerPropertyOwner = new AdornerPropertyOwner(typeName);
            adornerPropertyOwner.AddAdornerProperties(adornerPropertyCollection);

            // The three conditions exclude one another, so each call adds to at most one node.
            if(String.IsNullOrEmpty(visualName) && String.IsNullOrEmpty(visualAreaName)) {
                this.AdornerTree.ScanImageAdornerTreeNode.AdornerPropertyOwners.Add(adornerPropertyOwner);
                this.AdornerTree.ScanImageAdornerTreeNode.Adorners.Add(adorner);
            }
            if(!String.IsNullOrEmpty(visualName) && String.IsNullOrEmpty(visualAreaName)) {
                if(!this.AdornerTree.ScanImageAdornerTreeNode.ContainsVisuaAdornerlTreeNode(visualName)) {
                    this.AdornerTree.ScanImageAdornerTreeNode.AddVisualAdornerTreeNode(new VisualAdornerTreeNode(visualName));
                }
                // Visual nodes are shared by name, so repeated calls with the same visual name
                // collect into one node.
                var visualAdornerNodeTree = this.AdornerTree.ScanImageAdornerTreeNode.VisualAdornerTreeNodes[visualName];
                visualAdornerNodeTree.AdornerPropertyOwners.Add(adornerPropertyOwner);
                visualAdornerNodeTree.Adorners.Add(adorner);
            }
            if(!String.IsNullOrEmpty(visualName) && !String.IsNullOrEmpty(visualAreaName)) {
                if(!this.AdornerTree.ScanImageAdornerTreeNode.ContainsVisuaAdornerlTreeNode(visualName)) {
                    this.AdornerTree.ScanImageAdornerTreeNode.AddVisualAdornerTreeNode(new VisualAdornerTreeNode(visualName));
                }
                var visualAdornerNodeTree = this.AdornerTree.ScanImageAdornerTreeNode.VisualAdornerTreeNodes[visualName];
                if(!visualAdornerNodeTree.ContainsVisuaAreaAdornerlTreeNode(visualAreaName)) {
                    visualAdornerNodeTree.AddVisualAreaAdornerTreeNode(new VisualAreaAdornerTreeNode(visualAreaName));
                }
                var visualAreaAdornerNodeTree = visualAdornerNodeTree.VisualAreaAdornerTreeNodes[visualAreaName];
                visualAreaAdornerNodeTree.AdornerPropertyOwners.Add(adornerPropertyOwner);
                visualAreaAdornerNodeTree.Adorners.Add(adorner);
            }
        }

        /// <summary>
        /// Builds the XML from the tree: a ScanImage root with its own Adorner elements, then one
        /// Visual element holding an element per visual name, each with its Adorner elements and an
        /// optional VisualArea element holding one element per area name. Returns true when at
        /// least one level had adorners; false means nothing worth saving, though the root is still
        /// appended.
        /// </summary>
        public bool End() {
            bool isEmptyNode = true;
            var scanImageNode = this._document.CreateElement(SCANIMAGENODENAME);
            // The adorner count decides whether a level is written and counts as content, while
            // the elements come from the property owners; Add appends to both lists together.
            if(this.AdornerTree.ScanImageAdornerTreeNode.Adorners.Count > 0) {
                isEmptyNode = false;
                foreach(var adornerPropertyOwner in this.AdornerTree.ScanImageAdornerTreeNode.AdornerPropertyOwners) {
                    var adornerNode = this._document.CreateElement(ADORNERNODENAME);
                    var typeAttribute = this._document.CreateAttribute(ADORNERTYPEATTRIBUTE);
                    // After Add, this is the registered type name, which Load matches against the
                    // registry.
                    typeAttribute.Value = adornerPropertyOwner.Name;
                    adornerNode.Attributes.Append(typeAttribute);
                    CreateAdornerNode(adornerNode, adornerPropertyOwner);
                    scanImageNode.AppendChild(adornerNode);
                }
            }
            if(this.AdornerTree.ScanImageAdornerTreeNode.VisualAdornerTreeNodes.Count > 0) {
                var visualNode = this._document.CreateElement(VISUALNODENAME);

                foreach(var visualAdornerTreeNode in this.AdornerTree.ScanImageAdornerTreeNode.VisualAdornerTreeNodes.Values) {
                    // Visual and area names become element names here, so they must be valid XML
                    // names.
                    var visualNodeName = this._document.CreateElement(visualAdornerTreeNode.Name);
                    // A visual without adorners of its own still gets an element, so its areas are
                    // written; it just does not count toward the return value.
                    if(visualAdornerTreeNode.Adorners.Count > 0) {
                        isEmptyNode = false;
                        foreach(var adornerPropertyOwner in visualAdornerTreeNode.AdornerPropertyOwners) {
                            var adornerNode = this._document.CreateElement(ADORNERNODENAME);
                            var typeAttribute = this._document.CreateAttribute(ADORNERTYPEATTRIBUTE);
                            typeAttribute.Value = adornerPropertyOwner.Name;
                            adornerNode.Attributes.Append(typeAttribute);

                            CreateAdornerNode(adornerNode, adornerPropertyOwner);
                            visualNodeName.AppendChild(adornerNode);
                        }
                    }
                    if(visualAdornerTreeNode.VisualAreaAdornerTreeNodes.Count > 0) {
                        var visualAreaNode = this._document.CreateElement(VISUALAREANODENAME);
                        foreach(var visualAreaAdornerTreeNode in visualAdornerTreeNode.VisualAreaAdornerTreeNodes.Values) {
                            var visualAreaNodeName = this._document.CreateElement(visualAreaAdornerTreeNode.Name);
                            if(visualAreaAdornerTreeNode.Adorners.Count > 0) {
                                isEmptyNode = false;
                                foreach(var adornerPropertyOwner in visualAreaAdornerTreeNode.AdornerPropertyOwners) {
                                    var adornerNode = this._document.CreateElement(ADORNERNODENAME);
                                    var typeAttribute = this._document.CreateAttribute(ADORNERTYPEATTRIBUTE);
                                    typeAttribute.Value = adornerPropertyOwner.Name;
                                    adornerNode.Attributes.Append(typeAttribute);

                                    CreateAdornerNode(adornerNode, adornerPropertyOwner);
                                    visualAreaNodeName.AppendChild(adornerNode);
                                }
                            }
                            visualAreaNode.AppendChild(visualAreaNodeName);
                        }
                        visualNodeName.AppendChild(visualAreaNode);
                    }
                    visualNode.AppendChild(visualNodeName);
                }
                scanImageNode.AppendChild(visualNode);
            }
            // The document takes this as its root element, so End belongs once after each Start;
            // an XmlDocument cannot hold two root elements.
            this._document.AppendChild(scanImageNode);
            return !isEmptyNode;
        }

        public void Save(string filePath) {
            if (filePath == null) throw new ArgumentNullException("filePath");
            // The stream is disposed by the using block once the document is written, including
            // when Save throws.
            using(var fileStream = new AlsarenFileStream(filePath, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite, 65536, FileOptions.WriteThrough)) {
                this._document.Save(fileStream);
            }
        }

        /// <summary>
        /// Replaces the current document and tree before reading, so a file without content or
        /// without a ScanImage root leaves an empty tree rather than the previous one.
        /// </summary>
        public void Load(string filePath) {
            if (filePath == null) throw new ArgumentNullException("filePath");
            this._document = new XmlDocument();
            this.AdornerTree = new AdornerTree();
            AlsarenXDocument.LoadXmlDoc(this._document, filePath);

            if(!this._document.HasChildNodes)
                return;

            // Only a ScanImage element at the document root is read, since the path is evaluated
            // relative to the document.
            var scanImageNode = this._document.SelectSingleNode(SCANIMAGENODENAME);
            if(scanImageNode == null) {
                Logger.WriteLineWarning("Can not find the ScanImage node");
                return;
            }
            //Adorner partent node
            var adornerNodesOfScanIamgeInTree = scanImageNode.SelectNodes(ADORNERNODENAME);
            if(adornerNodesOfScanIamgeInTree != null && adornerNodesOfScanIamgeInTree.Count > 0) {
                foreach(XmlNode xmlNode in adornerNodesOfScanIamgeInTree) {
                    // Elements whose Type is missing or unregistered are skipped entirely;
                    // GetAdornerTypeInfo logs the reason.
                    var adornerTypeInfo = this.GetAdornerTypeInfo(xmlNode);
                    if(adornerTypeInfo == null) {
                        continue;
                    }
                    var adornerPropertyCollection = GetAdornerPropertyCollection(adornerTypeInfo, xmlNode);
                    // Owners built here are named after the tree root rather than the Type
                    // attribute; the levels below use the element name, Adorner.
                    var adornerPropertyOwner = new AdornerPropertyOwner(this.AdornerTree.ScanImageAdornerTreeNode.Name);
                    adornerPropertyOwner.AddAdornerProperties(adornerPropertyCollection);

                    // The owner is recorded even when the adorner cannot be created, so after Load
                    // the owner and adorner lists can differ in length.
                    this.AdornerTree.ScanImageAdornerTreeNode.AdornerPropertyOwners.Add(adornerPropertyOwner);
                    var adorner = GetAdorner(adornerTypeInfo.Type, adornerPropertyCollection);
                    if(adorner != null) {
                        this.AdornerTree.ScanImageAdornerTreeNode.Adorners.Add(adorner);
                    }
                }
            }

            // Only the first Visual element is read; each of its children is one visual, keyed by
            // its element name.
            var adornerNodesOfVisualInTree = scanImageNode.SelectSingleNode(VISUALNODENAME);
            if(adornerNodesOfVisualInTree != null) {
                if(adornerNodesOfVisualInTree.ChildNodes.Count > 0) {
                    var visualNodes = adornerNodesOfVisualInTree.ChildNodes;
                    foreach(XmlNode visualNode in visualNodes) {
                        // Repeated visual elements with the same name are merged into one tree
                        // node.
                        if(!this.AdornerTree.ScanImageAdornerTreeNode.ContainsVisuaAdornerlTreeNode(visualNode.Name)) {
                            this.AdornerTree.ScanImageAdornerTreeNode.AddVisualAdornerTreeNode(new VisualAdornerTreeNode(visualNode.Name));
                        }
                        var visualAdornerNodeTree = this.AdornerTree.ScanImageAdornerTreeNode.VisualAdornerTreeNodes[visualNode.Name];
                        var adornerNodesOfVisualNodeInTree = visualNode.SelectNodes(ADORNERNODENAME);
                        if(adornerNodesOfVisualNodeInTree != null && adornerNodesOfVisualNodeInTree.Count > 0) {
                            foreach(XmlNode xmlNode in adornerNodesOfVisualNodeInTree) {
                                var adornerTypeInfo = this.GetAdornerTypeInfo(xmlNode);
                                if(adornerTypeInfo == null) {
                                    continue;
                                }
                                var adornerPropertyCollection = GetAdornerPropertyCollection(adornerTypeInfo, xmlNode);
                                var adornerPropertyOwner = new AdornerPropertyOwner(xmlNode.Name);
                                adornerPropertyOwner.AddAdornerProperties(adornerPropertyCollection);
                                visualAdornerNodeTree.AdornerPropertyOwners.Add(adornerPropertyOwner);
                                var adorner = GetAdorner(adornerTypeInfo.Type, adornerPropertyCollection);
                                if(adorner != null) {
                                    visualAdornerNodeTree.Adorners.Add(adorner);
                                }
                            }
                        }
                        // Areas are read the same way, from the first VisualArea element inside
                        // the visual.
                        var visualNodeChildrenNodeOfVisualNode = visualNode.SelectSingleNode(VISUALAREANODENAME);
                        if(visualNodeChildrenNodeOfVisualNode != null) {
                            if(visualNodeChildrenNodeOfVisualNode.ChildNodes.Count > 0) {
                                var visualAreaNodes = visualNodeChildrenNodeOfVisualNode.ChildNodes;
                                foreach(XmlNode visualAreaNode in visualAreaNodes) {
                                    if(!visualAdornerNodeTree.ContainsVisuaAreaAdornerlTreeNode(visualAreaNode.Name)) {
                                        visualAdornerNodeTree.AddVisualAreaAdornerTreeNode(new VisualAreaAdornerTreeNode(visualAreaNode.Name));
                                    }
                                    var xmlNodeList = visualAreaNode.SelectNodes(ADORNERNODENAME);
                                    var visualAreaAdornerTreeNode = visualAdornerNodeTree.VisualAreaAdornerTreeNodes[visualAreaNode.Name];
                                    if(xmlNodeList != null && xmlNodeList.Count > 0) {
                                        foreach(XmlNode xmlNode in xmlNodeList) {
                                            var adornerTypeInfo = this.GetAdornerTypeInfo(xmlNode);
                                            if(adornerTypeInfo == null) {
                                                continue;
                                            }
                                            var adornerPropertyCollection = GetAdornerPropertyCollection(adornerTypeInfo, xmlNode);

                                            var adornerPropertyOwner = new AdornerPropertyOwner(xmlNode.Name);
                                            adornerPropertyOwner.AddAdornerProperties(adornerPropertyCollection);
                                            visualAreaAdornerTreeNode.AdornerPropertyOwners.Add(adornerPropertyOwner);
                                            // Entries of the GeometryFeature type keep their
                                            // property owner but get no adorner instance at area
                                            // level.
                                            if(String.Equals(adornerTypeInfo.TypeName, "GeometryFeature")) {
                                                continue;
                                            }
                                            var adorner = GetAdorner(adornerTypeInfo.Type, adornerPropertyCollection);
                                            if(adorner != null) {
                                                visualAreaAdornerTreeNode.Adorners.Add(adorner);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        #endregion Public methods
    }
}
