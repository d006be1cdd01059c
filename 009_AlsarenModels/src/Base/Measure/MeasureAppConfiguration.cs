/*
 * Reads a measurement calculation XML into a tree of MeasureMetaSection nodes and writes such a
 * tree back as XML. The root element becomes the application section, and each child element
 * becomes a measure mode. Inside a mode, Group elements go to LoadGroupSection and all other
 * elements to LoadFolderSection. Folders hold items, items hold nested items and calculators, and
 * calculators hold flat OutPut, Processor and Formular children. At every level an existing child
 * with the same name is reused, so several files loaded into one section merge their attributes
 * instead of duplicating nodes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using Alsaren.Infrastructure;

namespace Alsaren.Models.Base.Measure
{
    public class MeasureAppConfiguration
    {
        #region Constant Value Definition

        /// <summary>
        /// Group elements are named by this attribute instead of Id, both when loading and when
        /// saving.
        /// </summary>
        private const string GroupIdKey = "GroupId";

        private const string IdKey = "Id";

        /// <summary>
        /// Separator for the id lists held in the WorkingFolders and WorkingItems attributes.
        /// </summary>
        private const char StringSplitChar = ';';

        private const string WorkingFoldersKey = "WorkingFolders";

        private const string WorkingItemsKey = "WorkingItems";

        #endregion Constant Value Definition

        /// <summary>
        /// 解析计算配置文件，生成相应应用项的计算配置节点对象
        /// </summary>
        /// <param name="stream">计算配置文件流</param>
        /// <param name="appId">应用Id名，如：General2DCalculations</param>
        public bool LoadAppSection(ref MeasureMetaSection appSection, Stream stream, string appId, string category, string probe = "")
        {
            // A null section is created here and handed back through ref, so callers pass null for
            // a fresh load or an existing section to merge into.
            if (appSection == null)
            {
                appSection = new MeasureMetaSection(appId, MeasureSectionType.Application);
            }

            try
            {
                // Disposing the reader also closes the caller's stream.
                using (var sr = new StreamReader(stream))
                {
                    var doc = new XmlDocument();
                    // With no resolver, the document does not fetch external DTDs or entities
                    // while loading.
                    doc.XmlResolver = null;
                    doc.Load(sr);
                    var rootElement = doc.DocumentElement;
                    //加载根节点的所有属性
                    foreach (XmlNode attribute in rootElement.Attributes)
                    {
                        // Root attributes overwrite attributes of the same name already on the
                        // section.
                        appSection.Attributes[attribute.Name] = attribute.Value;
                    }
                    //遍历根节点所有的子节点
                    foreach (XmlElement modeElement in rootElement.ChildNodes.OfType<XmlElement>())
                    {
                        string modeSectionName = modeElement.GetAttribute(IdKey);
                        // Reusing a mode that has the same Id merges this element into it; a null
                        // result makes the loader create a new one.
                        var modeSection = appSection.FirstOrDefault(x => x.Name == modeSectionName);
                        if (LoadMeasureModeSection(modeElement, ref modeSection) && modeSection != null)
                        {
                            // List Contains compares with MeasureMetaSection.Equals, which is true
                            // for the reused instance, so only newly created sections are
                            // appended.
                            if (!appSection.Contains(modeSection))
                            {
                                appSection.Add(modeSection);
                            }
                        }
                    }
                    // Written after the XML attributes, so these arguments override any Category
                    // or Probe attribute on the root.
                    appSection.Attributes[MeasureMetaSection.AppCategoryKey] = category;
                    appSection.Attributes[MeasureMetaSection.AppProbeKey] = probe;
                }
                return true;
            }
            catch (Exception ex)
            {
                // Parse errors and any other exception are logged and returned as false. Modes
                // merged before the failure stay in appSection, and a section created above is
                // still handed back.
                Logger.WriteLineError("App {1} Failed load application section: {0}", ex.Message, appId);
                return false;
            }
        }

        /// <summary>
        /// 递归加载应用项中每个节点的所有属性
        /// </summary>
        private bool LoadMeasureModeSection(XmlElement node, ref MeasureMetaSection modeSection)
        {
            //加载根节点，包括测量模式节点属性、Group节点属性、Folder节点属性及Item节点属性
            if (node == null)
                return false;

            // A mode element without Id returns false and is neither created nor merged.
            string sectionName = node.GetAttribute(IdKey);
            if (string.IsNullOrEmpty(sectionName))
                return false;

            if (modeSection == null)
            {
                modeSection = new MeasureMetaSection(sectionName, MeasureSectionType.MeasureMode);
            }
            //加载测量节点属性
            foreach (XmlNode attribute in node.Attributes)
            {
                modeSection.Attributes[attribute.Name] = attribute.Value;
            }
            //遍历根节点的所有子节点
            foreach (XmlElement childElement in node.ChildNodes.OfType<XmlElement>())
            {
                // Only the element name Group is special; every other child element, whatever its
                // name, is read as a folder.
                switch (childElement.Name)
                {
                    case "Group":
                        //加载Group节点及其后代节点
                        string groupId = childElement.GetAttribute(GroupIdKey);

                        // The lookup also checks the section type, so a group and a folder with
                        // the same name stay separate nodes.
                        var groupSection = modeSection.FirstOrDefault(x => x.Name == groupId && x.SectionType == MeasureSectionType.Group);
                        if (LoadGroupSection(childElement, ref groupSection) && groupSection != null)
                        {
                            if (!modeSection.Contains(groupSection))
                            {
                                modeSection.Add(groupSection);
                            }
                        }
                        break;

                    default:
                        string folderId = childElement.GetAttribute(IdKey);

                        var folderSection = modeSection.FirstOrDefault(x => x.Name == folderId && x.SectionType == MeasureSectionType.Folder);
                        if (LoadFolderSection(childElement, ref folderSection) && folderSection != null)
                        {
                            if (!modeSection.Contains(folderSection))
                            {
                                modeSection.Add(folderSection);
                            }
                        }
                        break;
                }
            }

            return true;
        }

        /// <summary>
        /// 加载Group节点及其后代节点
        /// </summary>
        private bool LoadGroupSection(XmlElement node, ref MeasureMetaSection modeSection)
        {
            if (node == null)
                return false;
            // Groups are keyed by GroupId, which matches GetAttributeIdKey when the tree is saved.
            string sectionName = node.GetAttribute(GroupIdKey);
            if (string.IsNullOrEmpty(sectionName))
                return false;

            if (modeSection == null)
            {
                modeSection = new MeasureMetaSection(sectionName, MeasureSectionType.Group);
            }
            //加载Group节点的属性
            foreach (XmlNode attribute in node.Attributes)
            {
                modeSection.Attributes[attribute.Name] = attribute.Value;

                if (attribute.Name == WorkingFoldersKey)
                {
                    // Example: WorkingFolders "A;B;A;;C" splits into A, B, A, C. That is 4 ids
                    // with 3 distinct, so the attribute is rewritten as "A;B;C". A list without
                    // repeats, such as "A;;B", keeps its original text, empty entries included.
                    var resultIds = attribute.Value.Split(new[] { StringSplitChar }, StringSplitOptions.RemoveEmptyEntries);
                    var distinctIds = resultIds.Distinct();
                    if (resultIds.Length > distinctIds.Count())
                    {
                        modeSection.Attributes[attribute.Name] = string.Join(StringSplitChar.ToString(), distinctIds);
                    }
                }
            }

            return true; //因为在后续的处理中，Group中包含的子节点：OutPut、Formula、Processor等不需要装载
        }

        /// <summary>
        /// 加载Folder节点及其后代节点
        /// </summary>
        private bool LoadFolderSection(XmlElement node, ref MeasureMetaSection modeSection)
        {
            if (node == null)
                return false;
            //根据Id属性获取Folder节点的名称
            var sectionName = node.GetAttribute(IdKey);
            // A folder element without Id returns false and is skipped by the caller.
            if (string.IsNullOrEmpty(sectionName))
                return false;

            if (modeSection == null)
            {
                modeSection = new MeasureMetaSection(sectionName, MeasureSectionType.Folder);
            }
            //解析Folder节点属性
            foreach (XmlNode attribute in node.Attributes)
            {
                modeSection.Attributes[attribute.Name] = attribute.Value;

                if (attribute.Name == WorkingItemsKey)
                {
                    // Same duplicate removal as for WorkingFolders in groups, applied to this
                    // folder's WorkingItems list.
                    var resultIds = attribute.Value.Split(new[] { StringSplitChar }, StringSplitOptions.RemoveEmptyEntries);
                    var distinctIds = resultIds.Distinct();
                    if (resultIds.Length > distinctIds.Count())
                    {
                        modeSection.Attributes[attribute.Name] = string.Join(StringSplitChar.ToString(), distinctIds);
                    }
                }
            }
            //递归加载Folder节点的子节点
            foreach (XmlElement childElement in node.ChildNodes.OfType<XmlElement>())
            {
                string itemId = childElement.GetAttribute(IdKey);
                // Items are looked up by name alone, unlike the type-checked group and folder
                // lookups.
                var itemSection = modeSection.FirstOrDefault(x => x.Name == itemId);
                // Every child element of a folder is loaded as an Item, whatever its element name.
                if (LoadMeasureItemSection(childElement, ref itemSection, MeasureSectionType.Item) && itemSection != null)
                {
                    if (!modeSection.Contains(itemSection))
                    {
                        modeSection.Add(itemSection);
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// 加载Item、Formular、Processor节点及其后代节点
        /// </summary>
        public bool LoadMeasureItemSection(XmlElement node, ref MeasureMetaSection metaSection, MeasureSectionType sectionType = MeasureSectionType.Item)
        {
            if (node == null)
                return false;
            string sectionName = node.GetAttribute(IdKey);
            // Elements with Id EFW are dropped together with unnamed ones; nested items pass
            // through here too, so EFW is excluded at any depth.
            if (sectionName == "EFW" || string.IsNullOrEmpty(sectionName))
                return false;

            // sectionType applies only when the section is created; an existing section keeps its
            // own type.
            if (metaSection == null)
            {
                metaSection = new MeasureMetaSection(sectionName, sectionType);
            }
            //加载测量子项节点或者计算器节点属性
            foreach (XmlNode attribute in node.Attributes)
            {
                metaSection.Attributes[attribute.Name] = attribute.Value;
            }

            //加载子项节点或者计算器节点的后代节点
            foreach (XmlElement childElement in node.ChildNodes.OfType<XmlElement>())
            {
                MeasureMetaSection section = null;
                // Child elements other than Calculator and Item are ignored.
                if (childElement.Name == "Calculator")
                {
                    string calculatorId = childElement.GetAttribute(IdKey);
                    // A calculator without Id is named Calculator, so repeated unnamed calculators
                    // in one item merge into a single section.
                    calculatorId = string.IsNullOrEmpty(calculatorId) ? "Calculator" : calculatorId;
                    section = metaSection.FirstOrDefault(x => x.Name == calculatorId);

                    if (LoadCalculatorSection(childElement, ref section) && section != null)
                    {
                        if (!metaSection.Contains(section))
                        {
                            metaSection.Add(section);
                        }
                    }
                }
                else if (childElement.Name == "Item")
                {
                    string itemId = childElement.GetAttribute(IdKey);
                    section = metaSection.FirstOrDefault(x => x.Name == itemId);

                    // Nested items recurse with the default Item type.
                    if (LoadMeasureItemSection(childElement, ref section) && section != null)
                    {
                        if (!metaSection.Contains(section))
                        {
                            metaSection.Add(section);
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// 加载计算器节点及其后代节点
        /// </summary>
        private bool LoadCalculatorSection(XmlElement node, ref MeasureMetaSection calculatorSection)
        {
            if (node == null)
                return false;

            if (calculatorSection == null)
            {
                // Applies the same Id fallback as the caller, so a section created here has the
                // name the caller looked up.
                string calculatorId = node.GetAttribute(IdKey);
                if (string.IsNullOrEmpty(calculatorId))
                    calculatorId = "Calculator";

                calculatorSection = new MeasureMetaSection(calculatorId, MeasureSectionType.Calculator);
            }
            //加载计算器节点属性
            foreach (XmlNode attribute in node.Attributes)
            {
                calculatorSection.Attributes[attribute.Name] = attribute.Value;
            }
            //加载计算器节点的后代节点(OutPut节点、Processor节点及Formular节点)
            foreach (XmlElement childElement in node.ChildNodes.OfType<XmlElement>())
            {
                var childSectionName = childElement.GetAttribute(IdKey);
                // Children without Id are skipped.
                if (string.IsNullOrEmpty(childSectionName))
                    continue;
                MeasureMetaSection childSection = null;
                if (childElement.Name == "OutPut")
                {
                    // Looked up by name regardless of type, so an existing child with this name is
                    // reused and keeps its own section type.
                    childSection = calculatorSection.FirstOrDefault(x => x.Name == childSectionName) ?? new MeasureMetaSection(childSectionName, MeasureSectionType.OutPut);
                }
                else if (childElement.Name == "Processor")
                {
                    childSection = calculatorSection.FirstOrDefault(x => x.Name == childSectionName) ?? new MeasureMetaSection(childSectionName, MeasureSectionType.Processor);
                }
                else if (childElement.Name == "Formular")
                {
                    childSection = calculatorSection.FirstOrDefault(x => x.Name == childSectionName) ?? new MeasureMetaSection(childSectionName, MeasureSectionType.Formular);
                }

                // Element names other than OutPut, Processor and Formular leave childSection null
                // and are dropped. Only the child's attributes are read; its own descendants are
                // not loaded.
                if (childSection != null)
                {
                    foreach (XmlNode attribute in childElement.Attributes)
                    {
                        childSection.Attributes[attribute.Name] = attribute.Value;
                    }
                    if (!calculatorSection.Contains(childSection))
                    {
                        calculatorSection.Add(childSection);
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// 将计算配置节点以XML格式保存到文件
        /// </summary>
        public void SaveMeasureMetaSection(MeasureMetaSection measureMetaSection, Stream stream)
        {
            //新建XmlDocument
            var xmlDoc = new XmlDocument();
            //创建根节点及其子节点
            var rootNode = CreateMeasureMetaSectionNode(measureMetaSection, xmlDoc);
            // The given section becomes the document element, and its whole subtree follows
            // through CreateMeasureMetaSectionNode.
            xmlDoc.AppendChild(rootNode);

            //保存XmlDoocument
            xmlDoc.Save(stream);
        }

        /// <summary>
        /// 根据根节点及其子节点对象构造XmlElement对象
        /// </summary>
        public XmlElement CreateMeasureMetaSectionNode(MeasureMetaSection section, XmlDocument xmlDocument)
        {
            //XmlElement
            var node = xmlDocument.CreateElement(section.SectionType.ConverterToString());
            //Id属性
            var idAttribute = xmlDocument.CreateAttribute(section.GetAttributeIdKey());
            // Name is written under Id, or under GroupId for groups, which are the keys the
            // loaders read back.
            idAttribute.Value = section.Name;
            node.Attributes.Append(idAttribute);
            //其他属性按照Key字符顺序排序
            var attributes = section.Attributes;
            // Keys are sorted with the default string comparer, which is culture-sensitive. They
            // are copied into a new dictionary in that order, and the attributes are then appended
            // in that sequence.
            var attributeKeys = new List<string>(section.Attributes.Keys);
            attributeKeys.Sort();

            attributes = new Dictionary<string, string>();
            foreach (var key in attributeKeys)
            {
                attributes[key] = section.Attributes[key];
            }

            foreach (var attribute in attributes)
            {
                // Loaded sections also keep Id or GroupId inside Attributes. Appending an
                // attribute whose name is already on the element replaces the earlier one, so that
                // attribute ends up at its sorted position.
                idAttribute = xmlDocument.CreateAttribute(attribute.Key);
                idAttribute.Value = attribute.Value;
                node.Attributes.Append(idAttribute);
            }
            //子节点按顺序添加
            foreach (var child in section)
            {
                // Depth-first recursion; children keep their list order and are not sorted.
                node.AppendChild(CreateMeasureMetaSectionNode(child, xmlDocument));
            }

            return node;
        }
    }
}
