/*
 * Groups the measured features of one application, mode and folder under the base name
 * "{applicationId}_{mode}_{folder}", and keeps a second, name-keyed list of FeatureNode groups in
 * step with its child features. When children are added or removed, OnChildNodesChanged hands the
 * change to HandleChildNodesChanged, which files each feature under the FeatureNode with the same
 * name. This does not happen when the node was built with isCreateWorkSheet false. Every change to
 * the FeatureNode list re-raises FeatureNodesChanged, moves the IsWorkingChanged subscriptions and
 * recomputes this folder's IsWorking. Serialize and Initailize save and restore both lists, and
 * UpdateIndex numbers this folder's features from a running index.
 */
using System;
using System.Linq;
using System.Xml;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Modules.MeasureModule.ItemMetas;
using Alsaren.Models.Base.Persistence;
using Alsaren.Modules.MeasureModule.OBGraphs;

namespace Alsaren.Modules.MeasureModule.Results
{
    public class FolderNode : ResultsNode<IMeasuredFeature>, ISerializableData
    {               
        private readonly NamedList<string, FeatureNode> _featureNodes;
        /// <summary>
        /// Chosen once in the constructor: HandleChildNodesChanged, or DoNothing when
        /// isCreateWorkSheet is false, in which case FeatureNodes is never built from child
        /// changes.
        /// </summary>
        private Action<CollectionChangedArgs<IMeasuredFeature>> _childFeaturesChangedAction;
        private const string TypeName = "Measure.FolderNode";

        public event EventHandler<CollectionChangedArgs<FeatureNode>> FeatureNodesChanged;

        /// <summary>
        /// 文件夹名称。General、自定义文件夹等
        /// </summary>
        public string FolderName { get; private set; }

        /// <summary>
        /// 模式：B, M, PW, CW, CF, PD, CPD, MIX, STRESS
        /// </summary>
        public string ModeName { get; private set; }

        /// <summary>
        /// 应用ID
        /// </summary>
        public string ApplicationId { get; private set; }

        /// <summary>
        /// 应用名称。OB、GYN
        /// </summary>
        public string Application { get; private set; }

        /// <summary>
        /// 仅用于序列化过程标识
        /// </summary>
        string ISerializableData.TypeName
        {
            get { return TypeName; }
        }

        /// <summary>
        /// 被动指定的实际起始Index
        /// </summary>
        internal int StartIndex { get; private set; }

        /// <summary>
        /// 指定Folder下所有的特征节点
        /// </summary>
        public INamedList<string, FeatureNode> FeatureNodes
        {
            get { return _featureNodes; }
        }

        /// <summary>
        /// The base name comes from FormateName. For example, applicationId "A1", mode "B" and
        /// folder "X" give "A1_B_X".
        /// </summary>
        public FolderNode(string applicationId, string applicationName, string modeName, string folderName, 
            CollectionChangedEventHandler<IMeasuredFeature> childNodesChangedCallback = null, bool isCreateWorkSheet = true)
            : base(FormateName(applicationId, modeName, folderName), childNodesChangedCallback)
        {
            FolderName = folderName;
            ApplicationId = applicationId;
            Application = applicationName;
            ModeName = modeName;
            // Every add or remove on the feature-node list goes through OnFeatureNodesChanged.
            _featureNodes = new NamedList<FeatureNode>(OnFeatureNodesChanged);

            if (isCreateWorkSheet)
            {
                _childFeaturesChangedAction = HandleChildNodesChanged;
            }
            else
            {
                _childFeaturesChangedAction = DoNothing;
            }
        }

        internal static string FormateName(string applicationId, string mode, string folder)
        {
            return string.Format("{0}_{1}_{2}", applicationId, mode, folder);
        }

        public static XmlElement ToXml(ISerializableData obj, XmlDocument xmlDoc)
        {
            if (obj is FolderNode)
                return ((FolderNode)obj).Serialize(xmlDoc);
            return null;
        }

        public XmlElement Serialize(XmlDocument xmlDoc)
        {
            // 总元素
            var xmlElement = xmlDoc.CreateElement("FloderNode");
            // The element itself is named "FloderNode", and that exact spelling is what this
            // method writes.
            xmlElement.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "TypeName", TypeName));
            xmlElement.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "FolderName", FolderName));
            xmlElement.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "ModeName", ModeName));
            xmlElement.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "ApplicationId", ApplicationId));
            xmlElement.Attributes.Append(SerializeHelper.CreateAttribute(xmlDoc, "Application", Application));

            // Children and FeatureNodes are each written only when non-empty. Null entries, and
            // entries for which SerializeHelper returns null, are left out.
            if (this.ChildNodes != null && this.ChildNodes.Count > 0)
            {
                var children = xmlDoc.CreateElement("Children");
                foreach (IMeasuredFeature node in this.ChildNodes)
                {
                    if (node == null)
                        continue;
                    XmlElement nodeElement = SerializeHelper.Serialize(node, xmlDoc);
                    if (nodeElement != null)
                        children.AppendChild(nodeElement);
                }
                xmlElement.AppendChild(children);
            }

            if (_featureNodes != null && _featureNodes.Count > 0)
            {
                var infoNodes = xmlDoc.CreateElement("FeatureNodes");

                foreach (var node in this._featureNodes.Where(x => x != null))
                {
                    var subEle = SerializeHelper.Serialize(node, xmlDoc);
                    if (subEle != null)
                    {
                        infoNodes.AppendChild(subEle);
                    }
                }

                xmlElement.AppendChild(infoNodes);
            }

            return xmlElement;
        }        

        public static ISerializableData ToObject(object context, XmlElement xmlElement)
        {
            if (xmlElement != null)
            {
                // Missing attributes become null. The node is built with isCreateWorkSheet left
                // true, so restored children are filed into FeatureNodes as live ones are.
                var folderName = SerializeHelper.ParseAttributeValue(xmlElement, "FolderName", (string)null);
                var modeName = SerializeHelper.ParseAttributeValue(xmlElement, "ModeName", (string)null);
                var applicationId = SerializeHelper.ParseAttributeValue(xmlElement, "ApplicationId", (string)null);
                var application = SerializeHelper.ParseAttributeValue(xmlElement, "Application", (string)null);
                var o = new FolderNode(applicationId, application, modeName, folderName);
                o.Initailize(xmlElement, null);
                return o;
            }
            return null;
        }

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="xmlElement"></param>
        /// <param name="context">实际层级：第一步是File，第二步是FolderContent，由调用处提供context參數</param>
        public void Initailize(XmlElement xmlElement, object context)
        {
            // Saved FeatureNodes are restored first and the children second, both while the
            // feature-node list is held under its collection-change lock.
            using (this._featureNodes.LockOnCollectionChanged())
            {
                //初始化结果Node
                var featureNodes = xmlElement.SelectSingleNode("FeatureNodes");
                if (featureNodes != null)
                {
                    foreach (XmlElement nodeNodes in featureNodes.ChildNodes)
                    {
                        // The context parameter is not used here. Each FeatureNode and each child
                        // is deserialized with this folder as its context.
                        var featureNode = SerializeHelper.DeSerialize(this, nodeNodes) as FeatureNode;
                        if (featureNode != null)
                        {
                            // Saved FeatureNodes named after an obstetric-specific item are
                            // dropped, matching HandleChildNodesChanged, which never creates a
                            // FeatureNode for those names.
                            if (!ObstetricDataProvider.ObSpecificItems.ContainsKey(featureNode.Name))
                            {
                                this._featureNodes.Add(featureNode);
                            }
                        }
                    }
                }

                using (this.ChildNodes.LockOnCollectionChanged())
                {
                    var children = xmlElement.SelectSingleNode("Children");
                    if (children != null)
                    {
                        foreach (XmlElement nodeNodes in children.ChildNodes)
                        {
                            var node = SerializeHelper.DeSerialize(this, nodeNodes) as IMeasuredFeature;
                            if (node != null)
                                this.ChildNodes.Add(node);
                        }
                    }
                }
            }
        }


        /// <summary>
        /// 处理自身特征集的拾取、数据修改后更新或添加FeatureNode事件
        /// </summary>
        /// <param name="e"></param>
        protected override void OnChildNodesChanged(CollectionChangedArgs<IMeasuredFeature> e)
        {
            // The base handling runs before the feature-node update.
            base.OnChildNodesChanged(e);
            _childFeaturesChangedAction(e);
        }

        private void HandleChildNodesChanged(CollectionChangedArgs<IMeasuredFeature> e)
        {
            using (this._featureNodes.LockOnCollectionChanged())
            {
                // Removals are applied before additions. A removed feature with no FeatureNode of
                // its name is ignored, and a FeatureNode emptied this way stays in the list.
                foreach (var item in e.RemovedItems)
                {
                    var featureNode = _featureNodes.TryGetItem(item.Name);
                    if (featureNode != null)
                    {
                        featureNode.Remove(item);
                    }
                }

                foreach (var item in e.AddedItems)
                {
                    // Obstetric-specific items remain in ChildNodes but get no FeatureNode.
                    if (ObstetricDataProvider.ObSpecificItems.ContainsKey(item.Name)) { continue; }
                    //1、检索对应的FeatureNode
                    var featureNode = _featureNodes.TryGetItem(item.Name);
                    if (featureNode == null)
                    {
                        featureNode = new FeatureNode(item.Name);
                        this._featureNodes.Add(featureNode);
                    }

                    // The Contains check keeps a feature that is reported as added more than once
                    // from being filed twice in its FeatureNode.
                    if (!featureNode.Contains(item))
                        featureNode.Add(item);
                }
            }            
        }

        private void DoNothing(CollectionChangedArgs<IMeasuredFeature> e){}

        /// <summary>
        /// 处理下级FeatureNodes事件，下级FeatureNodes忙状态绑定到上级FeatureNode上
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnFeatureNodesChanged(object sender, CollectionChangedArgs<FeatureNode> e)
        {
            // Subscribers see the change before the IsWorkingChanged handlers are moved and
            // IsWorking is recomputed.
            if (FeatureNodesChanged != null)
                FeatureNodesChanged(this, e);

            foreach (var item in e.RemovedItems)
            {
                item.IsWorkingChanged -= OnFeturesNodeIsWorkingChanged;
            }

            foreach (var item in e.AddedItems)
            {
                item.IsWorkingChanged += OnFeturesNodeIsWorkingChanged;
            }

            // IsWorking is recomputed after every list change, because adding or removing a
            // FeatureNode can change it even when no IsWorkingChanged fires.
            OnFeturesNodeIsWorkingChanged(this, EventArgs.Empty);
        }

        private void OnFeturesNodeIsWorkingChanged(object sender, EventArgs e)
        {
            // This is false when FeatureNodes is empty or holds no working node. A single working
            // FeatureNode makes the whole folder working.
            this.IsWorking = FeatureNodes.Any(x => x != null && x.IsWorking);
        }

        /// <summary>
        /// 以startIndex为开始，依次添加索引到Feature中
        /// </summary>
        /// <param name="startIndex"></param>
        /// <returns>若返回true,则此Node不需再更新，否则，需要从startIndex开始更新下一结点的索引</returns>
        internal bool UpdateIndex(ref int startIndex)
        {
            // Worked example: StartIndex 0 and Count 3 give oldEndIndex 3. Called with startIndex
            // 5, the features get 5, 6 and 7, startIndex leaves as 8, and the result is false.
            // Called again with 5 and still three features, oldEndIndex is 8 and the new end is 8,
            // so the result is true.
            int oldEndIndex = this.StartIndex + this.Count;
            // StartIndex is assigned only here.
            this.StartIndex = startIndex;
            foreach (var feature in this)
            {
                feature.IndexInResults = startIndex;
                startIndex++;
            }
            return oldEndIndex == startIndex;
        }

        internal void DeActivate()
        {
            // Deactivation is forwarded to every FeatureNode; the child feature list is not
            // touched.
            foreach (var item in this.FeatureNodes)
            {
                item.DeActivate();
            }
        }

        #region 静态方法
        /// <summary>
        /// 格式为 OB B General，可对应搜索计算方法。区分大小写
        /// </summary>
        /// <param name="folder"></param>
        /// <param name="needTranslate"></param>
        /// <returns></returns>
        public static string ParseFolderDescription(FolderNode folder, bool needTranslate = false)
        {
            if (folder != null)
            {
                // Translation applies only to the application part. Mode and folder names are used
                // as stored.
                var app = needTranslate ? TranslateHelper.Translate(folder.Application, true, false) : folder.Application;
                // The general folder (MeasureAppMetas.GeneralFolderKey) is left out of the text.
                // For example, OB, B and the general folder give "OB B", while OB, B and a folder
                // X give "OB B X".
                if (string.Equals(folder.FolderName, MeasureAppMetas.GeneralFolderKey))
                {
                    return string.Format("{0} {1}", app, folder.ModeName);
                }
                else
                {
                    return string.Format("{0} {1} {2}", app, folder.ModeName, folder.FolderName);
                }
            }

            return string.Empty;
        }

        public static bool TryParseFolderDescriptions(FolderNode folder, out string application, out string folderName, out string modeName)
        {
            // All outputs start empty, so a null folder returns false with three empty strings.
            // For the general folder, folderName is also empty, mirroring ParseFolderDescription.
            application = string.Empty;
            folderName = string.Empty;
            modeName = string.Empty;
            if (folder != null)
            {
                application = folder.Application;
                folderName = string.Equals(folder.FolderName, MeasureAppMetas.GeneralFolderKey) ? string.Empty : folder.FolderName;
                modeName = folder.ModeName;
                return true;
            }
            return false;
        }
        #endregion
    }
}
