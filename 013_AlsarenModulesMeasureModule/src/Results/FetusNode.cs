/*
 * Builds and persists the per-fetus branch of a measurement results tree, and keeps one fetus's
 * averaged obstetric values up to date as measurements change. FetusNode holds FolderNode
 * children. When a FetusNode is built with a scan node, it also owns a FetusObInfoNode, and every
 * folder added or removed is wired to or unwired from that node. FetusObInfoNode groups the
 * OB-relevant features into FeatureNodes, makes one AvgValue per OB item name, and turns their
 * averages into a mean gestational age and an EFW estimate. AvgValue listens to worksheet rows and
 * reports each recomputed value back by name. Serialize and Initailize write and read the same
 * element and attribute names, so the two must be changed together.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Parameters;
using Alsaren.Models.Base.Persistence;
using Alsaren.Models.Base.Utilities;
using Alsaren.Modules.ExamInfoModule;
using Alsaren.Modules.MeasureModule.OBGraphs;
using Alsaren.Modules.MeasureModule.Primitives.EFW;
using Alsaren.Modules.MeasureModule.WorkSheets;

namespace Alsaren.Modules.MeasureModule.Results
{
    /// <summary>
    /// One fetus in the results tree, keyed by its index string. FolderNode children carry the
    /// measurements, and the optional averaged OB summary is derived from them.
    /// </summary>
    public class FetusNode : ResultsNode<FolderNode>, ISerializableData
    {
        /// <summary>
        /// Written as the TypeName attribute in Serialize, and returned through the explicit
        /// ISerializableData.TypeName, so the serialized type name and the interface value always
        /// match.
        /// </summary>
        private const string TypeName = "Measure.FetusNode";
        /// <summary>
        /// Maps fetus index to its letter label. Index -1, the default used when deserializing,
        /// maps to an empty label, and ParseFetusDescription treats any index not listed here the
        /// same way.
        /// </summary>
        private static readonly Dictionary<int, string> FetusIndexToDescription = new Dictionary<int, string>
                                   {
                                       {-1, string.Empty},
                                       {0, "A"},
                                       {1, "B"},
                                       {2, "C"},
                                       {3, "D"}
                                   };

        /// <summary>
        /// Stays null when the node was built without a scan node. Every member that uses it checks
        /// for null first, and in that case the fetus has no averaged OB data, and any
        /// FetalAvgUsOBInfo element is ignored on load.
        /// </summary>
        private readonly FetusObInfoNode _fetusObInfoNode;

        #region ISerializableData members

        string ISerializableData.TypeName
        {
            get { return TypeName; }
        }

        #endregion

        public int FetusIndex { get; private set; }

        /// <summary>
        /// When an OB info node exists, the fetus is empty only if it has no folder children and
        /// also no OB feature nodes. Without an OB info node, only the folder count decides.
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                bool isEmpty = (Count <= 0);
                if (_fetusObInfoNode != null)
                {
                    isEmpty = isEmpty && (_fetusObInfoNode.FeatureNodes.Count <= 0);
                }
                return isEmpty;
            }
        }

        /// <summary>
        /// Exposes the owned OB info node through its interface. It is null when no scan node was
        /// given to the constructor.
        /// </summary>
        public IFetusOBInfoNode AvgUsOBInfo
        {
            get { return _fetusObInfoNode; }
        }

        /// <summary>
        /// Column count given to each OB FeatureNode that OnMeasuredFeaturesChanged creates.
        /// </summary>
        public static int DefaultOBItemMaxColumnsCount
        {
            get { return 5; }
        }

        /// <summary>
        /// The fetus index becomes the node name in invariant culture, so index 1 is named "1"
        /// whatever the UI culture is. The application and category names are copied from the scan
        /// node once and never change afterwards.
        /// </summary>
        public FetusNode(int fetusIndex, IScanNode scanNode, CollectionChangedEventHandler<FolderNode> childNodesChangedCallback = null)
            : base(fetusIndex.ToString(CultureInfo.InvariantCulture), childNodesChangedCallback)
        {
            FetusIndex = fetusIndex;

            //addded in v1.5.0
            if (scanNode != null)
            {
                _fetusObInfoNode = new FetusObInfoNode(FetusIndex, scanNode.ApplicationName, scanNode.CategoryName);
            }
        }

        /// <summary>
        /// Serializer entry point. Any object that is not a FetusNode gives null instead of an
        /// exception.
        /// </summary>
        public static XmlElement ToXml(ISerializableData obj, XmlDocument xmlDoc)
        {
            var fetusNode = obj as FetusNode;
            return (fetusNode != null) ? fetusNode.Serialize(xmlDoc) : null;
        }

        /// <summary>
        /// Deserializer entry point. The context must be an IScanNode for the averaged OB info to
        /// be rebuilt. Any other context still yields a FetusNode with its folders, but without OB
        /// info.
        /// </summary>
        public static ISerializableData ToObject(object context, XmlElement xmlElement)
        {
            if (xmlElement != null)
            {
                // A missing or unreadable FetusIndex attribute falls back to -1, which
                // ParseFetusDescription shows as an empty description.
                int fetusIndex = SerializeHelper.ParseAttributeValue(xmlElement, "FetusIndex", -1);
                FetusNode fetusNode = new FetusNode(fetusIndex, context as IScanNode);
                // Children are restored only after construction, so the OB info node already
                // exists and can subscribe to every folder as it is added.
                fetusNode.Initailize(xmlElement, null);
                return fetusNode;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Writes FetusIndex and TypeName attributes, then a Children element, then
        /// FetalAvgUsOBInfo when there is OB info. Initailize reads these same names back.
        /// </summary>
        public XmlElement Serialize(XmlDocument xmlDoc)
        {
            const string tagName = "FetusNode";
            XmlElement element = xmlDoc.CreateElement(tagName);

            XmlAttribute typeNameAttr = SerializeHelper.CreateAttribute(xmlDoc, "TypeName", TypeName);
            element.Attributes.Append(typeNameAttr);

            XmlAttribute fetusIndexAttr = SerializeHelper.CreateAttribute(xmlDoc, "FetusIndex", FetusIndex);
            element.Attributes.Append(fetusIndexAttr);

            //Folder nodes
            XmlElement childrenXml = xmlDoc.CreateElement("Children");
            // Null folders, and folders whose Serialize returns null, are skipped without leaving
            // a gap element.
            foreach (FolderNode node in ChildNodes)
            {
                if (node != null)
                {
                    XmlElement childElement = node.Serialize(xmlDoc);
                    if (childElement != null)
                    {
                        childrenXml.AppendChild(childElement);
                    }
                }
            }
            // Children is written even when there are no folders, so a reader always finds the
            // element.
            element.AppendChild(childrenXml);

            //addded in v1.5.0
            if (_fetusObInfoNode != null)
            {
                // The OB info writes its own FetalAvgUsOBInfo element. Initailize looks that
                // element up by the same name.
                XmlElement fetusInfoXml = _fetusObInfoNode.Serialize(xmlDoc);
                if (fetusInfoXml != null)
                {
                    element.AppendChild(fetusInfoXml);
                }
            }
            return element;
        }

        /// <summary>
        /// Restores the averaged OB info first, then the folders. The OB feature nodes restored
        /// this way already exist by name, so when the folders' measured features are routed to
        /// OnMeasuredFeaturesChanged, they are added to those nodes and no second node is created.
        /// </summary>
        public void Initailize(XmlElement xmlElement, object context)
        {
            //addded in v1.5.0
            var avgXml = xmlElement.SelectSingleNode("FetalAvgUsOBInfo") as XmlElement;
            // If this node has no OB info, saved OB data is dropped without an error, as happens
            // when ToObject was given a non-scan context.
            if (avgXml != null && _fetusObInfoNode != null)
            {
                _fetusObInfoNode.Initailize(avgXml, null);
            }

            //Folder nodes
            XmlNode childrenXml = xmlElement.SelectSingleNode("Children");
            if (childrenXml != null)
            {
                foreach (XmlElement item in childrenXml.ChildNodes)
                {
                    // Each child element is deserialized with this node as context. Elements that
                    // do not yield a FolderNode are skipped.
                    var folderNode = SerializeHelper.DeSerialize(this, item) as FolderNode;
                    if (folderNode != null)
                    {
                        ChildNodes.Add(folderNode);
                    }
                }
            }
        }

        /// <summary>
        /// Forwards deactivation to each child folder in order. The OB info node itself is not
        /// touched.
        /// </summary>
        internal void DeActivate()
        {
            foreach (FolderNode folderNode in ChildNodes)
            {
                folderNode.DeActivate();
            }
        }

        /// <summary>
        /// Keeps the OB info node in step with the folder set. A removed folder is unsubscribed
        /// first, and then all of its feature nodes and measured features are replayed as removals,
        /// so their contributions leave the averages. An added folder is subscribed and its current
        /// content is replayed as additions, so items that existed before it joined are counted
        /// too.
        /// </summary>
        protected override void OnChildNodesChanged(CollectionChangedArgs<FolderNode> e)
        {
            base.OnChildNodesChanged(e);
            if (_fetusObInfoNode != null)
            {
                foreach (FolderNode folderNode in e.RemovedItems)
                {
                    // Unsubscribing before the replay means a later change in a detached folder
                    // can no longer reach the averages.
                    folderNode.FeatureNodesChanged -= _fetusObInfoNode.OnFeatureNodesChanged;
                    folderNode.ChildNodesChanged -= _fetusObInfoNode.OnMeasuredFeaturesChanged;
                    _fetusObInfoNode.OnFeatureNodesChanged(folderNode,
                        new CollectionChangedArgs<FeatureNode>(folderNode.FeatureNodes.ToList(), null));
                    _fetusObInfoNode.OnMeasuredFeaturesChanged(folderNode,
                        new CollectionChangedArgs<IMeasuredFeature>(folderNode.ToList(), null));
                }

                foreach (FolderNode folderNode in e.AddedItems)
                {
                    folderNode.FeatureNodesChanged += _fetusObInfoNode.OnFeatureNodesChanged;
                    folderNode.ChildNodesChanged += _fetusObInfoNode.OnMeasuredFeaturesChanged;
                    // The replay passes a snapshot list of the current contents, so the handlers
                    // see everything the folder already held at the moment it was added.
                    _fetusObInfoNode.OnFeatureNodesChanged(folderNode,
                        new CollectionChangedArgs<FeatureNode>(null, folderNode.FeatureNodes.ToList()));
                    _fetusObInfoNode.OnMeasuredFeaturesChanged(folderNode,
                        new CollectionChangedArgs<IMeasuredFeature>(null, folderNode.ToList()));
                }
            }
        }

        /// <summary>
        /// Builds a display label from the fetus index. For example, index 1 gives "Fetus B", gives
        /// "B" when showFetus is false, and gives a translated prefix when needTranslate is true.
        /// Index -1 or an unmapped index such as 7 gives an empty string, whatever the flags.
        /// </summary>
        public static string ParseFetusDescription(int fetusIndex, bool needTranslate = false, bool showFetus = true)
        {
            string fetusDescription;
            if (!FetusIndexToDescription.TryGetValue(fetusIndex, out fetusDescription))
            {
                fetusDescription = string.Empty;
            }

            // The prefix is added only to a non-empty letter, so a fetus without a label never
            // shows a bare "Fetus".
            if (!string.IsNullOrEmpty(fetusDescription) && showFetus)
            {
                fetusDescription = string.Format("{0} {1}",
                    needTranslate ? TranslateHelper.Translate("Fetus", true, false) : "Fetus", fetusDescription);
            }
            return fetusDescription;
        }

        #region class FetusObInfoNode

        /// <summary>
        /// Per-fetus aggregate of OB measurements. Measured features pass through FeatureNodes into
        /// AvgValues, and AvgValue changes come back through OnOBItemValueChanged to refresh
        /// GAInDays and EFW. It is named by its fetus index for INamedObject lookups.
        /// </summary>
        private class FetusObInfoNode : UpdateObjectBase, IFetusOBInfoNode, INamedObject<int>
        {
            #region Fields

            /// <summary>
            /// One AvgValue per OB item name, created when the first feature node with that name
            /// arrives, and removed once it holds no matching value rows.
            /// </summary>
            private readonly NamedList<AvgValue> _avgValues;
            /// <summary>
            /// Starts as InvalidGA. It holds the mean of the valid AvgValue GAs and returns to
            /// InvalidGA when none is valid.
            /// </summary>
            private float _gaInDays = PatientUtilities.InvalidGA;
            private string _efwMethodName;
            /// <summary>
            /// One FloatValue object for the whole lifetime of this node. Updates copy values into
            /// it rather than replacing it, so subscribers to its Updated event stay attached.
            /// </summary>
            private readonly FloatValue _efw;

            /// <summary>
            /// FeatureNodes built from the OB-specific measured features that the folders send in,
            /// one per feature name. Its change callback drives the averaging and the IsWorking
            /// state.
            /// </summary>
            private readonly NamedList<FeatureNode> _featureNodes;
            private bool _isWorking = false;

            private readonly int _fetusIndex;
            /// <summary>
            /// Shared across all instances and filled once by the static constructor. Only feature
            /// nodes whose names appear here get an AvgValue.
            /// </summary>
            private static readonly List<string> _obItems; //not include GA
            /// <summary>
            /// Breaker around DoAvgTransaction. OnFeatureNodesChanged makes its AvgValue changes
            /// inside PauseProcessing, and DoAvgTransaction, which refreshes GA and then EFW, is
            /// handed only to this breaker.
            /// </summary>
            private readonly ProcessingBreaker _avgTransaction;

            #endregion

            #region Constructors

            internal FetusObInfoNode(int fetalIndex, string applicationName, string categoryName)
            {
                _fetusIndex = fetalIndex;
                ApplicationName = applicationName;
                CategoryName = categoryName;

                // The breaker and both lists are created before anything can raise their
                // callbacks, because those callbacks use one another's state.
                _avgTransaction = new ProcessingBreaker(DoAvgTransaction);
                _avgValues = new NamedList<AvgValue>(OnAvgValuesChanged, 4);
                _featureNodes = new NamedList<FeatureNode>(OnOBFeatureNodesChanged, 4);

                _efw = new FloatValue("EFW") {Unit = Unit.g, TargetUnit = Unit.g};
                _efw.Updated += OnEFWUpdated;

                // The EFW method starts as the measure service's working method id. It stays empty
                // when the product spec turns EFW off (the default is on) or when there is no
                // service or EFW provider.
                string methodName = string.Empty;
                IMeasureService measureService = ServiceManager.Instance.GetService<IMeasureService>();
                if (ResourceManager.GetValue<bool>("Product-GeneralSpecification", "SupportEFW", true))
                {
                    if (measureService != null && measureService.ObstetricDataProvider.EFW != null)
                    {
                        methodName = measureService.ObstetricDataProvider.EFW.WorkingMethod.Id;
                    }
                }
                _efwMethodName = methodName;
            }

            /// <summary>
            /// Builds the OB item name list from the OB-specific items, skipping null, empty and
            /// repeated names, and then adds each EFW dependent item that is not already present.
            /// This way every input the EFW estimate needs gets an AvgValue.
            /// </summary>
            static FetusObInfoNode()
            {
                _obItems = new List<string>();
                foreach (var item in ObstetricDataProvider.ObSpecificItems)
                {
                    if (item != null && !string.IsNullOrEmpty(item.Name) && !_obItems.Contains(item.Name))
                    {
                        _obItems.Add(item.Name);
                    }
                }

                var dependentItems = Primitives.EFW.EFW.DependentItems;
                foreach (string dependentItem in dependentItems)
                {
                    if (!_obItems.Contains(dependentItem))
                    {
                        _obItems.Add(dependentItem);
                    }
                }
            }

            #endregion

            #region Events Handlers

            /// <summary>
            /// Runs for every change to the OB feature node list. It first updates the averages,
            /// then raises FeatureNodesChanged, then rewires the IsWorkingChanged subscriptions,
            /// and finally recomputes IsWorking once for the new set.
            /// </summary>
            private void OnOBFeatureNodesChanged(object sender, CollectionChangedArgs<FeatureNode> e)
            {
                OnFeatureNodesChanged(sender, e);
                if (FeatureNodesChanged != null)
                {
                    FeatureNodesChanged(this, e);
                }

                foreach (FeatureNode item in e.RemovedItems)
                {
                    item.IsWorkingChanged -= OnFeturesNodeIsWorkingChanged;
                }
                foreach (FeatureNode item in e.AddedItems)
                {
                    item.IsWorkingChanged += OnFeturesNodeIsWorkingChanged;
                }
                // Recomputing here covers the case where a removed node was the only working one,
                // which would not raise an IsWorkingChanged of its own.
                OnFeturesNodeIsWorkingChanged(this, EventArgs.Empty);
            }

            private void OnFeturesNodeIsWorkingChanged(object sender, EventArgs e)
            {
                // Any non-null working feature node makes the fetus working. An empty list gives
                // false.
                IsWorking = FeatureNodes.Any(x => x != null && x.IsWorking);
            }

            public event EventHandler<CollectionChangedArgs<FeatureNode>> FeatureNodesChanged;
            public event EventHandler IsWorkingChanged;

            private void OnIsWorkingChanged()
            {
                if (IsWorkingChanged != null)
                {
                    IsWorkingChanged(this, EventArgs.Empty);
                }
            }

            /// <summary>
            /// Sorts a folder's measured features into per-name FeatureNodes. A removal only takes
            /// the feature out of its node and leaves even an empty node in the list. An addition
            /// is accepted only for OB-specific item names, and creates the node on first use.
            /// </summary>
            internal void OnMeasuredFeaturesChanged(object sender, CollectionChangedArgs<IMeasuredFeature> e)
            {
                using (_featureNodes.LockOnCollectionChanged())
                {
                    foreach (IMeasuredFeature item in e.RemovedItems)
                    {
                        FeatureNode featureNode = _featureNodes.TryGetItem(item.Name);
                        if (featureNode != null)
                        {
                            featureNode.Remove(item);
                        }
                    }
                    foreach (IMeasuredFeature item in e.AddedItems)
                    {
                        // Features that are not OB-specific, such as those named only as EFW
                        // dependents, are not gathered here. They can still reach the averages
                        // through the folders' own FeatureNodesChanged, which FetusNode routes to
                        // OnFeatureNodesChanged.
                        if (ObstetricDataProvider.ObSpecificItems.ContainsKey(item.Name))
                        {
                            FeatureNode featureNode = _featureNodes.TryGetItem(item.Name);
                            if (featureNode == null)
                            {
                                featureNode = new FeatureNode(item.Name, DefaultOBItemMaxColumnsCount);
                                _featureNodes.Add(featureNode);
                            }

                            // The Contains check stops duplicates when the same feature is
                            // replayed, for example when a folder is re-added after its feature
                            // was restored from XML.
                            if (!featureNode.Contains(item))
                            {
                                featureNode.Add(item);
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Turns FeatureNode changes, whether from folders or from the OB list, into AvgValue
            /// membership. A removal drops the AvgValue once it has no value rows left. An addition
            /// creates the AvgValue only for names in the OB item list.
            /// </summary>
            internal void OnFeatureNodesChanged(object sender, CollectionChangedArgs<FeatureNode> e)
            {
                using (LockOnUpdating())
                {
                    // All AvgValue changes in one call are made inside one PauseProcessing scope
                    // of the averaging breaker.
                    using (_avgTransaction.PauseProcessing())
                    {
                        foreach (var item in e.RemovedItems)
                        {
                            if (item != null)
                            {
                                AvgValue avgValue = _avgValues.TryGetItem(item.Name);
                                if (avgValue != null)
                                {
                                    avgValue.RemoveFeatureNode(item);
                                    // Emptiness is judged by matching value rows, not by feature
                                    // nodes, so an AvgValue whose nodes remain but have no
                                    // matching rows is also removed.
                                    if (avgValue.IsEmpty)
                                    {
                                        _avgValues.Remove(avgValue);
                                    }
                                }
                            }
                        }

                        foreach (var item in e.AddedItems)
                        {
                            if (item != null && _obItems.Contains(item.Name))
                            {
                                AvgValue avgValue = _avgValues.TryGetItem(item.Name);
                                if (avgValue == null)
                                {
                                    avgValue = new AvgValue(item.Name, OnOBItemValueChanged);
                                    _avgValues.Add(avgValue);
                                }
                                // AddFeatureNode ignores a node that is already held, so the same
                                // FeatureNode arriving twice still counts once in the average.
                                avgValue.AddFeatureNode(item);
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// GA is refreshed before EFW, both inside one LockOnUpdating scope.
            /// </summary>
            private void DoAvgTransaction()
            {
                using (LockOnUpdating())
                {
                    UpdateGA();
                    UpdateEFW();
                }
            }

            #endregion

            #region Properties

            int INamedObject<int>.Name { get { return _fetusIndex; } }

            #endregion

            #region IFetusOBInfoNode Members

            /// <summary>
            /// The setter calls TryUpdate only when the value actually changes, so repeating the
            /// same average raises nothing.
            /// </summary>
            public float GAInDays
            {
                get { return _gaInDays; }
                private set
                {
                    if (_gaInDays != value)
                    {
                        _gaInDays = value;
                        TryUpdate();
                    }
                }
            }

            public FloatValue EFW
            {
                get { return _efw; }
            }

            /// <summary>
            /// Stored by name and resolved against the available EFW methods on every get. The
            /// setter compares the resolved instance with the new one by reference and does nothing
            /// if they are the same.
            /// </summary>
            public IEFWMethod EFWMethod
            {
                set
                {
                    var entry = AvailableEFWMethods.TryGetItem(_efwMethodName);
                    if (!ReferenceEquals(entry, value))
                    {
                        using (LockOnUpdating())
                        {
                            // A null method is stored as an empty name. In that case the UpdateEFW
                            // call that follows does nothing, and EFW keeps its last value.
                            _efwMethodName = (value != null) ? value.Name : string.Empty;
                            UpdateEFW();
                            TryUpdate();
                        }
                    }
                }
                get { return AvailableEFWMethods.TryGetItem(_efwMethodName); }
            }

            private INamedList<IEFWMethod> AvailableEFWMethods
            {
                get { return Primitives.EFW.EFW.AvailableMethods; }
            }

            public bool IsEmpty
            {
                get { return _featureNodes.Count <= 0; }
            }

            /// <summary>
            /// True when at least one AvgValue currently has matching value rows.
            /// </summary>
            public bool HasValideAvgValues
            {
                get { return _avgValues.Any(x => !x.IsEmpty); }
            }

            public INamedList<FeatureNode> FeatureNodes
            {
                get { return _featureNodes; }
            }

            public string ApplicationName { get; private set; }

            public string CategoryName { get; private set; }

            public bool IsWorking
            {
                get { return _isWorking; }
                private set
                {
                    if (_isWorking != value)
                    {
                        _isWorking = value;
                        OnIsWorkingChanged();
                    }
                }
            }

            /// <summary>
            /// "EFW" is served from the estimate. Any other name is looked up among the averages.
            /// The result is whatever Clone returns, and the return value reports whether that is
            /// non-null, so an unknown name or an AvgValue with no value gives false.
            /// </summary>
            public bool TryGetAvgUsValue(string featureName, out FloatValue value)
            {
                value = null;
                if (string.Equals(featureName, "EFW"))
                {
                    value = EFW.Clone() as FloatValue;
                }
                else
                {
                    AvgValue avgValue = _avgValues.TryGetItem(featureName);
                    if (avgValue != null && avgValue.Value != null)
                    {
                        value = avgValue.Value.Clone() as FloatValue;
                    }
                }
                return (value != null);
            }

            #endregion

            private void OnEFWUpdated(object sender, EventArgs e)
            {
                TryUpdate();
            }

            private void OnAvgValuesChanged(object sender, CollectionChangedArgs<AvgValue> e)
            {
            }

            /// <summary>
            /// Callback from each AvgValue. The key "GA" refreshes the mean GA. Any other key,
            /// which is the AvgValue's feature name, refreshes EFW only when the current method
            /// depends on that feature. For example, a change to an item that the method does not
            /// use leaves EFW alone.
            /// </summary>
            private void OnOBItemValueChanged(string key)
            {
                using (LockOnUpdating())
                {
                    if (string.Equals(key, "GA"))
                    {
                        UpdateGA();
                    }
                    else
                    {
                        if (EFWMethod != null && EFWMethod.DependentItems.Contains(key))
                        {
                            UpdateEFW();
                        }
                    }
                }
            }

            /// <summary>
            /// Collects the current averages of the method's dependent items and skips any that are
            /// missing or NaN, so the method may get fewer inputs than it lists. The result's value
            /// and target unit are copied into the existing EFW object.
            /// </summary>
            private void UpdateEFW()
            {
                if (EFWMethod != null)
                {
                    List<FloatValue> inputList = new List<FloatValue>();

                    foreach (var item in EFWMethod.DependentItems)
                    {
                        AvgValue avgValue = _avgValues.TryGetItem(item);
                        if (avgValue != null && avgValue.Value != null && !avgValue.Value.IsNaN)
                        {
                            inputList.Add(avgValue.Value);
                        }
                    }

                    FloatValue efw = EFWMethod.EstimateFetalWeight(inputList);
                    _efw.Value = efw.Value;
                    _efw.TargetUnit = efw.TargetUnit;
                }
            }

            /// <summary>
            /// Averages the valid GA of each AvgValue. For example, 70 and 74 days give 72, and if
            /// no AvgValue has a valid GA the result is InvalidGA. The result is assigned through
            /// GAInDays, which notifies only on a change.
            /// </summary>
            private void UpdateGA()
            {
                List<float> gaList = new List<float>();
                foreach (var item in _avgValues)
                {
                    if (PatientUtilities.IsValidGA(item.GAInDays))
                    {
                        gaList.Add(item.GAInDays);
                    }
                }
                GAInDays = (gaList.Count > 0) ? gaList.Average() : PatientUtilities.InvalidGA;
            }

            #region Serialization and Deserialization

            /// <summary>
            /// Restores the EFW method name, the stored EFW value and the OB feature nodes. A
            /// missing EFWMethod attribute gives an empty name.
            /// </summary>
            internal void Initailize(XmlElement xmlElement, object context)
            {
                _efwMethodName = SerializeHelper.ParseAttributeValue(xmlElement, "EFWMethod", string.Empty);

                var valueXml = xmlElement.SelectSingleNode("MeasuredValue") as XmlElement;
                if (valueXml != null)
                {
                    FloatValue floatValue = null;
                    try
                    {
                        // A malformed stored value is treated the same as a missing one, so a
                        // parse failure leaves EFW unchanged instead of stopping the load.
                        floatValue = FloatValue.ToObject(null, valueXml) as FloatValue;
                    }
                    catch (Exception)
                    {
                        floatValue = null;
                    }
                    
                    if (floatValue != null && !floatValue.IsNaN)
                    {
                        _efw.Value = floatValue.Value;
                        _efw.TargetUnit = floatValue.TargetUnit;
                    }
                }

                // Each FeatureNode is deserialized with this node as context and added to the OB
                // list. The list's callback then makes or joins the matching AvgValues.
                using (_featureNodes.LockOnCollectionChanged())
                {
                    XmlNode featuresXml = xmlElement.SelectSingleNode("ObFeatureNodes");
                    if (featuresXml != null)
                    {
                        foreach (XmlElement item in featuresXml.ChildNodes)
                        {
                            var featureNode = SerializeHelper.DeSerialize(this, item) as FeatureNode;
                            if (featureNode != null)
                            {
                                _featureNodes.Add(featureNode);
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Writes a FetalAvgUsOBInfo element for Initailize to read back. The method name, EFW
            /// value and feature nodes are each left out when empty, empty or NaN, or absent, and
            /// Initailize copes with each being missing.
            /// </summary>
            internal XmlElement Serialize(XmlDocument xmlDoc)
            {
                const string tagName = "FetalAvgUsOBInfo";
                XmlElement element = xmlDoc.CreateElement(tagName);
                if (!string.IsNullOrEmpty(_efwMethodName))
                {
                    element.Attributes.Append(
                        SerializeHelper.CreateAttribute(xmlDoc, "EFWMethod", _efwMethodName));
                }

                if (EFW != null && !EFW.IsNaN)
                {
                    XmlElement valueXml = EFW.Serialize(xmlDoc);
                    if (valueXml != null)
                    {
                        element.AppendChild(valueXml);
                    }
                }

                if (FeatureNodes != null && FeatureNodes.Count > 0)
                {
                    const string childTagName = "ObFeatureNodes";
                    XmlElement childrenXml = xmlDoc.CreateElement(childTagName);
                    foreach (FeatureNode item in FeatureNodes.Where(x => x != null))
                    {
                        XmlElement childElement = SerializeHelper.Serialize(item, xmlDoc);
                        if (childElement != null)
                        {
                            childrenXml.AppendChild(childElement);
                        }
                    }
                    element.AppendChild(childrenXml);
                }
                return element;
            }

            #endregion
        }

        #endregion

        #region class AvgValue

        /// <summary>
        /// To calculate avg for this value if more than one FeatureNodes
        /// </summary>
        private class AvgValue : INamedObject<string>
        {
            #region Fields

            /// <summary>
            /// Receives the feature name when the average changes, and "GA" when the mean GA
            /// changes.
            /// </summary>
            private readonly Action<string> _valueChangedAction;

            private readonly NotificationList<FeatureNode> _featureNodes;

            /// <summary>
            /// Only rows whose names match one of the two row keys are kept. Each kept row's
            /// ResultValueChanged triggers a recompute.
            /// </summary>
            private readonly NotificationList<ValueRow> _valueRows;

            private readonly string _valueRowKey; //featureName = featureName, measureName= featureName
            private readonly string _gaRowKey; // featureName = featureName, measureName = GA
            private FloatValue _value;
            private Unit _unit;
            private float _gaInDays;

            #endregion

            #region Constructors

            /// <summary>
            /// For example, a name "X" gives the row keys "X,X" and "X,GA". The GA starts at
            /// float.MinValue and the unit starts at 0 until the first recompute.
            /// </summary>
            internal AvgValue(string name, Action<string> valueChangedAction, bool needAvgGA = true)
            {
                _valueChangedAction = valueChangedAction;
                Name = name;

                _valueRows = new NotificationList<ValueRow>(OnValueRowsChanged, 4);
                _valueRowKey = string.Format("{0},{0}", Name);
                _gaRowKey = string.Format("{0},{1}", Name, "GA");

                _featureNodes = new NotificationList<FeatureNode>(OnFeatureNodesChanged, 4);

                _value = null;
                _unit = 0;
                _gaInDays = float.MinValue;
            }

            #endregion

            public void AddFeatureNode(FeatureNode featureNode)
            {
                if (featureNode != null)
                {
                    // A FeatureNode with a different name is ignored, so rows of other features
                    // never enter this average.
                    if (featureNode.Name == Name)
                    {
                        if (!_featureNodes.Contains(featureNode))
                        {
                            _featureNodes.Add(featureNode);
                        }
                    }
                }
            }

            public void RemoveFeatureNode(FeatureNode featureNode)
            {
                if (featureNode != null)
                {
                    if (_featureNodes.Contains(featureNode))
                    {
                        _featureNodes.Remove(featureNode);
                    }
                }
            }

            #region Events Handlers

            /// <summary>
            /// When a FeatureNode is added or removed, its rows are replayed as added or removed.
            /// The subscription to row changes is removed before the removal replay and added
            /// before the addition replay.
            /// </summary>
            private void OnFeatureNodesChanged(object sender, CollectionChangedArgs<FeatureNode> e)
            {
                using (_valueRows.LockOnCollectionChanged())
                {
                    foreach (FeatureNode item in e.RemovedItems)
                    {
                        item.RowsChanged -= OnFeatureNodeRowsChanged;
                        OnFeatureNodeRowsChanged(item, new CollectionChangedArgs<WorkSheetRow>(item.Rows.ToList(), null));
                    }

                    foreach (FeatureNode item in e.AddedItems)
                    {
                        item.RowsChanged += OnFeatureNodeRowsChanged;
                        OnFeatureNodeRowsChanged(item, new CollectionChangedArgs<WorkSheetRow>(null, item.Rows.ToList()));
                    }
                }
            }

            /// <summary>
            /// Rows that are not ValueRows, or whose names do not match either key, are ignored on
            /// add. Duplicate adds are skipped, so a row reached through two FeatureNodes counts
            /// once.
            /// </summary>
            private void OnFeatureNodeRowsChanged(object sender, CollectionChangedArgs<WorkSheetRow> e)
            {
                using (_valueRows.LockOnCollectionChanged())
                {
                    foreach (WorkSheetRow item in e.RemovedItems)
                    {
                        var removedRow = item as ValueRow;
                        if (_valueRows.Contains(removedRow))
                        {
                            _valueRows.Remove(removedRow);
                        }
                    }

                    foreach (WorkSheetRow item in e.AddedItems)
                    {
                        var addedRow = item as ValueRow;
                        if (addedRow != null)
                        {
                            if (string.Equals(addedRow.Name, _valueRowKey) ||
                                string.Equals(addedRow.Name, _gaRowKey))
                            {
                                if (!_valueRows.Contains(addedRow))
                                {
                                    _valueRows.Add(addedRow);
                                }
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Rewires ResultValueChanged for the changed rows and recomputes once, so adding or
            /// removing rows also refreshes the average.
            /// </summary>
            private void OnValueRowsChanged(object sender, CollectionChangedArgs<ValueRow> e)
            {
                foreach (ValueRow item in e.RemovedItems)
                {
                    item.ResultValueChanged -= OnValueResultChanged;
                }
                foreach (ValueRow item in e.AddedItems)
                {
                    item.ResultValueChanged += OnValueResultChanged;
                }
                OnValueResultChanged(this,EventArgs.Empty);
            }

            /// <summary>
            /// Value rows add non-NaN results and, where the row carries a valid growth age, that
            /// age in days. GA rows add their result converted to days, but only when it has
            /// worksheet affinity, is not NaN, and converts to a valid GA. The mean GA therefore
            /// mixes both sources.
            /// </summary>
            private void OnValueResultChanged(object sender, EventArgs e)
            {
                List<FloatValue> valueList = new List<FloatValue>();
                List<float> gaRowList = new List<float>();
                foreach (ValueRow item in _valueRows)
                {
                    if (string.Equals(item.Name, _valueRowKey))
                    {
                        var floatValue = item.Result as FloatValue;
                        if (floatValue != null && !floatValue.IsNaN)
                        {
                            valueList.Add(floatValue);

                            if (floatValue.FetalGrowthIndex != null &&
                                PatientUtilities.IsValidGA(floatValue.FetalGrowthIndex.GrowthAge.Days))
                            {
                                gaRowList.Add(floatValue.FetalGrowthIndex.GrowthAge.Days);
                            }
                        }
                    }
                    else if (string.Equals(item.Name, _gaRowKey))
                    {
                        var floatValue = item.Result as FloatValue;
                        if (floatValue != null && floatValue.WorksheetAffinity)
                        {
                            float inDays;
                            if (!floatValue.IsNaN && 
                                UnitExtension.TryConvertUnit(floatValue.Value, floatValue.Unit, Unit.day, out inDays)
                                && PatientUtilities.IsValidGA(inDays))
                            {
                                gaRowList.Add(inDays);
                            }
                        }
                    }
                }

                var unitConvertedValues = new List<float>();
                if (valueList.Count > 0)
                {
                    // The first value's unit becomes the common unit. Each value is converted to
                    // it, and a value that cannot be converted is left out. For example, 20 mm and
                    // 2.2 cm give 20 and 22, with a mean of 21 mm, if the cm to mm conversion
                    // succeeds.
                    _unit = valueList[0].Unit;
                    foreach (FloatValue item in valueList)
                    {
                        float outputValue;
                        if (UnitExtension.TryConvertUnit(item.Value, item.Unit, _unit, out outputValue))
                        {
                            unitConvertedValues.Add(outputValue);
                        }
                    }
                }

                if (unitConvertedValues.Count > 0)
                {
                    float value = unitConvertedValues.Average(x => x);
                    // A new FloatValue is built on every recompute, so the reference check in the
                    // Value setter reports a change every time there is a value, even if the
                    // number is the same.
                    Value = new FloatValue(Name) { Value = value, Unit = _unit };
                }
                else
                {
                    // With no usable values, the unit is reset and Value becomes null. That
                    // notifies the callback only if a value existed before.
                    _unit = 0;
                    Value = null;
                }

                // With no valid GA entries, this falls back to InvalidGA. The callback fires with
                // "GA" only when the number changes.
                GAInDays = (gaRowList.Count > 0) ? gaRowList.Average() : PatientUtilities.InvalidGA;
            }

            #endregion

            #region INamedObject<string> Members

            public string Name { get; private set; }

            /// <summary>
            /// The change check compares references, so the callback runs for every new object and
            /// for a change to or from null.
            /// </summary>
            public FloatValue Value
            {
                get { return _value; }
                private set
                {
                    if (!ReferenceEquals(_value, value))
                    {
                        _value = value;
                        _valueChangedAction(Name);
                    }
                }
            }

            public float GAInDays
            {
                get { return _gaInDays; }
                private set
                {
                    if (_gaInDays != value)
                    {
                        _gaInDays = value;
                        _valueChangedAction("GA");
                    }
                }
            }

            /// <summary>
            /// Empty means no matching value rows, even if FeatureNodes are still attached.
            /// FetusObInfoNode uses this to decide when to drop the AvgValue.
            /// </summary>
            public bool IsEmpty
            {
                get { return _valueRows.Count <= 0; }
            }

            #endregion
        }

        #endregion
    }
}
