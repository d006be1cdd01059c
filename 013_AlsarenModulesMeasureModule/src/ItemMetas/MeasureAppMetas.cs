/*
 * Builds and caches the measurement metadata trees read from XML files under the measure folder,
 * at five priority levels: Root, GlobalCategory, GlobalApp, FactoryDefault and UserDefined. The
 * constructor resolves paths and the predefined probe applications, then calls CacheGlobalSections
 * and CacheAppSections in that order. CacheAppSections loads each level through LoadAppSection,
 * which walks the XML application → mode → folder → item → calculator nesting and turns it into
 * MeasureMetaSection trees. Partway through, StatisticMeasureItemCategories builds or loads an
 * item-to-category map from the levels cached so far and stamps the resulting categories onto
 * every Root item. CreateMeasureMetaSectionNode turns a section tree back into XML so that
 * generated files can be saved to disk.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Alsaren.Models.Base;
using Alsaren.Infrastructure;
using System.Xml;
using Alsaren.Models.Base.ProbeAndApplications;
using Alsaren.Modules.MeasureModule.Applications;
using Alsaren.Models.Base.Measure;

namespace Alsaren.Modules.MeasureModule.ItemMetas
{
    internal partial class MeasureAppMetas
    {
        /// <summary>
        /// 每个测量项的基础属性类型
        /// </summary>
        private Dictionary<BaseType, ItemMeta> _baseTypeMetas;
        /// <summary>
        /// Raw base-type sections from MeasureTypes.CreateBaseTypeMetas; they feed _baseTypeMetas
        /// and are also written to BaseTypes.xml.
        /// </summary>
        private Dictionary<BaseType, MeasureMetaSection> _baseTypeSections;
        /// <summary>
        /// Supplies the default root application section, which is used and saved only when the
        /// root Items.xml file does not exist.
        /// </summary>
        private readonly ItemsConfiguration _itemsConfiguration = new ItemsConfiguration();
        private readonly string FileExt = ".xml";
        private readonly string ItemCateotyFile = "ItemCateoty";
        private readonly string PredefinedFile = "Items";
        /// <summary>
        /// Cache key for probe-specific files named probe~category~app, for example
        /// "P1~ABD~Kidney".
        /// </summary>
        private readonly string ProbeAppKeyFormat = "{0}~{1}~{2}";
        private readonly string RootApp = "Root";
        /// <summary>
        /// Cache key for files named category~app, for example "ABD~Kidney".
        /// </summary>
        private readonly string UserDefinedAppKey = "{0}~{1}";
        /// <summary>
        /// Filled lazily by TransferConfigCategory; while it is null or empty, the next call
        /// rebuilds it.
        /// </summary>
        private Dictionary<string, string> _mapCategories; // Find the target applications category;

        public List<MeasureApplication> _cachedApplications = new List<MeasureApplication>();
        /// <summary>
        /// One MeasureAppSections per priority level; each level is loaded only if its key is
        /// absent, so the first successful load is kept for the object's lifetime.
        /// </summary>
        private readonly Dictionary<DefinitionPriorityEnum, MeasureAppSections> _cachedAppSections = new Dictionary<DefinitionPriorityEnum, MeasureAppSections>();
        /// <summary>
        /// 应用最基础的测量项集合，这里可以包含post、自由导航、aa、pediatric这些
        /// </summary>
        private readonly Dictionary<string, IList<ItemMeta>> _cachedBaseFolders = new Dictionary<string, IList<ItemMeta>>();
        /// <summary>
        /// Tree of mode sections, each holding item sections whose categories attribute lists the
        /// category ids the item was found in; built or loaded by StatisticMeasureItemCategories.
        /// </summary>
        private MeasureMetaSection _mapItemsToApplications;
        private readonly IMeasureService _measureServiceImpl;
        /// <summary>
        /// Non-reserved predefined applications keyed by Id; if two probes define the same Id, the
        /// later one replaces the earlier.
        /// </summary>
        private readonly Dictionary<string, ApplicationInfo> _predefinedProbeApplications = new Dictionary<string, ApplicationInfo>();
        private string _rootPath;
        /// <summary>
        /// True only when the FactoryDebug/CacheMeasureApplication setting equals "true", ignoring
        /// case.
        /// </summary>
        private bool _isCacheMeasureApplication = false;

        /// <summary>
        /// Separator used both to split the WorkingItems attribute and to join category ids in the
        /// categories attribute.
        /// </summary>
        public const char StringSplitChar = ';';

        /// <summary>
        /// 高频探头
        /// </summary>
        private readonly string[] _highFrequencyProbes;

        /// <summary>
        /// 在初始化MeasureService时，本类被创建，这个方法完成成对象的初始化
        /// </summary>
        /// <param name="rootPath"></param>
        private void CacheAppSections(string rootPath)
        {
            // With no usable root folder nothing is loaded and every priority level stays
            // uncached.
            if (string.IsNullOrEmpty(rootPath) || !Directory.Exists(rootPath)) return;
            DefinitionPriorityEnum currentPriority;

            // Base types are built only once; the null check also keeps BaseTypes.xml from being
            // rewritten when this method runs again.
            if (_baseTypeMetas == null)
            {
                _baseTypeSections = MeasureTypes.CreateBaseTypeMetas();
                _baseTypeMetas = new Dictionary<BaseType, ItemMeta>();
                foreach (var item in _baseTypeSections)
                {
                    ItemMeta itemWithBaseType = null;
                    // The ref parameter starts as null, so a null result after the call means this
                    // base type could not be turned into an ItemMeta; it is logged and left out.
                    UpdateItemMeta(ref itemWithBaseType, item.Value, DefinitionPriorityEnum.Root);
                    if (itemWithBaseType != null)
                    {
                        _baseTypeMetas.Add(item.Key, itemWithBaseType);
                    }
                    else
                    {
                        Logger.WriteLineError("Failed create base type item meta:{0}", item.Key.Id);
                    }
                }
                // The file is rewritten with FileMode.Create; a write failure is only logged, and
                // the in-memory base types stay usable.
                string savePath = Path.Combine(rootPath, "BaseTypes") + FileExt;
                try
                {
                    using (
                        FileStream fileStream = new FileStream(savePath, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite, 4096 * 16, FileOptions.WriteThrough))
                    {
                        XmlDocument xmlDocument = new XmlDocument();
                        XmlElement xmlElement = xmlDocument.CreateElement("BaseTypes");
                        List<MeasureMetaSection> sectionList = new List<MeasureMetaSection>(_baseTypeSections.Values);
                        // Ordinal sorting by name makes the generated file keep the same element
                        // order on every run.
                        sectionList.Sort((x, y) => string.Compare(x.Name, y.Name, StringComparison.Ordinal));
                        foreach (var measureMetaSection in sectionList)
                        {
                            XmlElement node = CreateMeasureMetaSectionNode(measureMetaSection, xmlDocument);
                            xmlElement.AppendChild(node);
                        }

                        xmlDocument.AppendChild(xmlElement);
                        xmlDocument.Save(fileStream);
                    }
                }
                catch (Exception ex)
                {
                    Logger.WriteLineError("CacheAppSections Save {0} Error {1}", savePath, ex.Message);
                }
            }

            currentPriority = DefinitionPriorityEnum.Root;
            // Root level: one section, stored under the key "Root", read from Items.xml in the
            // root folder.
            if (!_cachedAppSections.ContainsKey(currentPriority))
            {
                MeasureAppSections appSections = new MeasureAppSections();
                string filePath = Path.Combine(rootPath, PredefinedFile) + FileExt;
                if (File.Exists(filePath))
                {
                    using (FileStream fileStream = new FileStream(filePath, FileMode.Open))
                    {
                        // Both the application id and the category are set to "Root", so root
                        // items later map to the "Root" category.
                        appSections[RootApp] = LoadAppSection(fileStream, RootApp, RootApp);
                    }
                }
                else
                {
                    // With no Items.xml present, a default root application is generated and
                    // written so that the next start reads it from disk.
                    MeasureMetaSection appSection = _itemsConfiguration.CreateRootApplication();
                    try
                    {
                        using (
                            FileStream fileStream = new FileStream(filePath, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite, 4096 * 16, FileOptions.WriteThrough))
                        {
                            SaveMeasureMetaSection(appSection, fileStream);
                        }
                    }
                    catch (System.Exception exception)
                    {
                        Logger.WriteLineError("SaveMeasureMetaSection save error {0}", exception.Message);
                    }
                    // The generated section is cached even if saving it failed, so measurement
                    // still works without a writable folder.
                    appSections[RootApp] = appSection;
                }
                _cachedAppSections[currentPriority] = appSections;
            }

            currentPriority = DefinitionPriorityEnum.GlobalCategory;
            // GlobalCategory level: each direct subfolder holding an Items.xml becomes one
            // section, keyed by the folder name, which also serves as its category.
            if (!_cachedAppSections.ContainsKey(currentPriority))
            {
                MeasureAppSections appSections = new MeasureAppSections();
                if (Directory.Exists(rootPath))
                {
                    DirectoryInfo di = new DirectoryInfo(rootPath);
                    // Subfolders without an Items.xml are skipped, and the level is cached even
                    // when no subfolder has one.
                    foreach (var item in di.GetDirectories())
                    {
                        string category = item.Name;
                        string filePath = Path.Combine(item.FullName, PredefinedFile) + FileExt;
                        if (File.Exists(filePath))
                        {
                            using (FileStream fileStream = new FileStream(filePath, FileMode.Open))
                            {
                                appSections[category] = LoadAppSection(fileStream, category, category);
                            }
                        }
                    }
                }
                _cachedAppSections[currentPriority] = appSections;
            }

            currentPriority = DefinitionPriorityEnum.GlobalApp;
            // GlobalApp level: app folders two levels down, each under a category folder, keyed by
            // app folder name alone.
            if (!_cachedAppSections.ContainsKey(currentPriority))
            {
                MeasureAppSections appSections = new MeasureAppSections();
                if (Directory.Exists(rootPath))
                {
                    DirectoryInfo di = new DirectoryInfo(rootPath);
                    foreach (var category in di.GetDirectories())
                    {
                        string categoryName = category.Name;
                        foreach (var appSubFolder in category.GetDirectories())
                        {
                            string appName = appSubFolder.Name;
                            string filePath = Path.Combine(appSubFolder.FullName, PredefinedFile) + FileExt;
                            if (File.Exists(filePath))
                            {
                                using (FileStream fileStream = new FileStream(filePath, FileMode.Open))
                                {
                                    // Because the key leaves out the category, an app folder name
                                    // that appears under two categories keeps only the one
                                    // enumerated last.
                                    appSections[appName] = LoadAppSection(fileStream, appName, categoryName);
                                }
                            }
                        }
                    }
                }
                _cachedAppSections[currentPriority] = appSections;
            }

            // Statistic item categories;
            StatisticMeasureItemCategories();

            // FactoryDefault and UserDefined are loaded after the category statistics run, so they
            // are not counted in a freshly built item-category map on a first call.
            currentPriority = DefinitionPriorityEnum.FactoryDefault;
            if (!_cachedAppSections.ContainsKey(currentPriority))
            {
                MeasureAppSections appSections = new MeasureAppSections();
                // GetPath(true) gives the factory-default folder; the UserDefined block below
                // reads GetPath(false) with the same parsing.
                string localPath = _measureServiceImpl.GetPath(true);
                if (Directory.Exists(localPath))
                {
                    DirectoryInfo di = new DirectoryInfo(localPath);
                    foreach (var file in di.GetFiles("*.xml"))
                    {
                        string fileName = Path.GetFileNameWithoutExtension(file.Name);
                        // The file name without extension is split on '~': two parts read as
                        // category~app, three as probe~category~app; any other count leaves
                        // category and app empty, so the file is skipped.
                        string[] parts = fileName.Split('~');
                        string appName = string.Empty;
                        string category = string.Empty;
                        string appProbe = string.Empty;
                        string appKey = string.Empty;
                        if (parts.Length == 2)
                        {
                            category = parts[0];
                            appName = parts[1];
                            appKey = string.Format(UserDefinedAppKey, category, appName);
                        }
                        else if (parts.Length == 3)
                        {
                            appProbe = parts[0];
                            category = parts[1];
                            appName = parts[2];
                            appKey = string.Format(ProbeAppKeyFormat, appProbe, category, appName);
                        }

                        // Example: "P1~ABD~Kidney.xml" gives probe "P1", category "ABD", app
                        // "Kidney" and key "P1~ABD~Kidney"; "ABD~Kidney.xml" gives an empty probe
                        // and key "ABD~Kidney".
                        if (!string.IsNullOrEmpty(category) && !string.IsNullOrEmpty(appName))
                        {
                            using (FileStream fileStream = new FileStream(file.FullName, FileMode.Open))
                            {
                                // The section is named by the app alone; the probe and category
                                // are stored as attributes by LoadAppSection.
                                appSections[appKey] = LoadAppSection(fileStream, appName, category, appProbe);
                            }
                        }
                    }
                }
                _cachedAppSections[currentPriority] = appSections;
            }

            currentPriority = DefinitionPriorityEnum.UserDefined;
            if (!_cachedAppSections.ContainsKey(currentPriority))
            {
                MeasureAppSections appSections = new MeasureAppSections();
                // Same parsing as the factory level; user files have their own priority key, so
                // both versions of an app stay cached side by side.
                string userPath = _measureServiceImpl.GetPath(false);
                if (Directory.Exists(userPath))
                {
                    DirectoryInfo di = new DirectoryInfo(userPath);
                    foreach (var file in di.GetFiles("*.xml"))
                    {
                        string fileName = Path.GetFileNameWithoutExtension(file.Name);
                        string[] parts = fileName.Split('~');
                        string appName = string.Empty;
                        string category = string.Empty;
                        string appProbe = string.Empty;
                        string appKey = string.Empty;
                        if (parts.Length == 2)
                        {
                            category = parts[0];
                            appName = parts[1];
                            appKey = string.Format(UserDefinedAppKey, category, appName);
                        }
                        else if (parts.Length == 3)
                        {
                            appProbe = parts[0];
                            category = parts[1];
                            appName = parts[2];
                            appKey = string.Format(ProbeAppKeyFormat, appProbe, category, appName);
                        }

                        if (!string.IsNullOrEmpty(category) && !string.IsNullOrEmpty(appName))
                        {
                            using (FileStream fileStream = new FileStream(file.FullName, FileMode.Open))
                            {
                                appSections[appKey] = LoadAppSection(fileStream, appName, category, appProbe);
                            }
                        }
                    }
                }
                _cachedAppSections[currentPriority] = appSections;
            }
        }

        #region Statistic Item Categories

        /// <summary>
        /// 统计有哪些类型中存在此项
        /// </summary>
        private void StatisticMeasureItemCategories()
        {
            // ItemCateoty.xml in the root folder works as a cache: if it exists it is loaded
            // instead of rebuilding the map from the application sections.
            string filePath = Path.Combine(_rootPath, ItemCateotyFile) + FileExt;
            // 如果没有信息存在，统计之后写入一个文件的版本
            if (File.Exists(filePath))
            {
                using (FileStream fileStream = new FileStream(filePath, FileMode.Open))
                {
                    // Read through the same LoadAppSection path as the application files, so its
                    // modes load as mode sections and their items as folder-level children.
                    _mapItemsToApplications = LoadAppSection(fileStream, "Items", string.Empty);
                }
            }
            else
            {
                // Rebuild case: walks every cached level's application → mode → folder sections
                // and records which category each working item belongs to.
                _mapItemsToApplications = new MeasureMetaSection("Items", MeasureSectionType.Application);
                foreach (var appGroup in _cachedAppSections)
                {
                    foreach (var modesOfProbe in appGroup.Value.Values)
                    {
                        foreach (var modesOfCategory in modesOfProbe)
                        {
                            // Iterating a mode section yields its folder sections; each folder
                            // contributes its items for that mode.
                            foreach (var appElem in modesOfCategory)
                            {
                                try
                                {
                                    // A failure in one folder is logged and skipped, so one bad
                                    // section does not stop the rest of the map from being built.
                                    UpdateWokingItemSections(ref _mapItemsToApplications, appGroup.Key, appElem, modesOfCategory.Name, modesOfProbe.Name);
                                }
                                catch (System.Exception exception)
                                {
                                    Logger.WriteLineError("UpdateWokingItemSections error: {0}", exception.Message);
                                }
                            }
                        }
                    }
                }
            }

            // 写入所有meta属性。
            foreach (var appElem in _cachedAppSections[DefinitionPriorityEnum.Root].Values)
            {
                // Iterating Root application sections: appSubElem is a mode section, appSubSubElem
                // a folder, and itemElem an item whose categories attribute is overwritten here.
                foreach (var appSubElem in appElem)
                {
                    foreach (var appSubSubElem in appSubElem)
                    {
                        foreach (var itemElem in appSubSubElem)
                        {
                            // Categories are looked up by item name within the mode named by
                            // appSubElem; an item missing from the map gets an empty string.
                            itemElem.Attributes[MeasureParam.CategoriesKey] = CategoriesOfItem(itemElem.Name, appSubElem.Name);
                        }
                    }
                }
            }

            // The map is written only when no file existed at the start, after CategoriesOfItem
            // has already rewritten category values in it; an I/O error here is not caught and
            // propagates to the caller.
            if (!File.Exists(filePath))
            {
                using (FileStream fileStream = new FileStream(filePath, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite, 4096 * 16, FileOptions.WriteThrough))
                {
                    // The Version attribute is stored on the root element of the written file.
                    _mapItemsToApplications.Attributes["Version"] = "1.0.0.1";
                    SaveMeasureMetaSection(_mapItemsToApplications, fileStream);
                }
            }
        }

        /// <summary>
        /// 找出某个项的类别
        /// </summary>
        /// <param name="itemId"></param>
        /// <param name="modeType"></param>
        /// <returns></returns>
        private string CategoriesOfItem(string itemId, string modeType)
        {
            // Stays empty when the map or service is missing, or when the mode or item is not
            // found, and that empty value is what the caller stores.
            string categories = string.Empty;

            if (_mapItemsToApplications != null && _measureServiceImpl != null)
            {
                // Modes in the map are matched by their IdKey attribute, which
                // UpdateWokingItemSections sets to the mode name.
                MeasureMetaSection modeSection = _mapItemsToApplications.FirstOrDefault(x => x.Attributes[MeasureParam.IdKey] == modeType);
                if (modeSection != null)
                {
                    MeasureMetaSection appElem = modeSection.FirstOrDefault(x => x.Attributes[MeasureParam.IdKey] == itemId);
                    if (appElem != null)
                    {
                        // A missing categories attribute means the item was never recorded for any
                        // application; it is logged and treated as "Common".
                        if (appElem.Attributes.TryGetValue(MeasureParam.CategoriesKey, out categories))
                        {
                            // 如果是某个应用的顶级项，其配置目录为"Root"
                            categories = categories.Replace("Root;", string.Empty);
                            // Example: "Root;ABD;GYN;OB;VAS" loses "Root;" to give
                            // "ABD;GYN;OB;VAS", which is one of the listed sets and becomes
                            // "Common"; "Root;CARD" becomes "CARD" and stays.
                            if (categories == "ABD;CARD;GYN;OB;VAS" || categories == "ABD;GYN;OB;VAS"
                                || categories == "ABD;CARD;GYN;REPRO;VAS" || categories == "ABD;GYN;REPRO;VAS"
                                || categories == "ABD;CARD;GYN;REPRO"
                                || string.IsNullOrEmpty(categories)
                                || categories == "Root"
                                )
                            {
                                categories = "Common";
                            }
                        }
                        else
                        {
                            Logger.WriteLineError("CategoriesOfItem error: {0} does not belong any application.", itemId);
                            categories = "Common";
                        }
                        // The normalised value is written back into the map, so a later save or
                        // lookup sees the collapsed form and the "Root;" replacement has nothing
                        // left to strip.
                        appElem.Attributes[MeasureParam.CategoriesKey] = categories;
                    }
                }
            }

            // Returns the map's value as stored, or an empty string when no match was found.
            return categories;
        }

        /// <summary>
        /// 更新每个测量模式下的测量项
        /// </summary>
        /// <param name="items"></param>
        /// <param name="priorityEnum"></param>
        /// <param name="folerSection"></param>
        /// <param name="mode"></param>
        /// <param name="appId"></param>
        /// <returns></returns>
        private bool UpdateWokingItemSections(ref MeasureMetaSection items, DefinitionPriorityEnum priorityEnum, MeasureMetaSection folerSection, string mode, string appId)
        {
            // Finds or creates the mode section for mode, maps appId to a category, and adds that
            // category to each item the folder contributes.
            if (folerSection == null) return false;

            // Modes are created on first sight with IdKey set to the mode name, so later folders
            // of the same mode share one section.
            MeasureMetaSection modeSection = items.FirstOrDefault(x => x.Attributes[MeasureParam.IdKey] == mode);
            if (modeSection == null)
            {
                modeSection = new MeasureMetaSection(mode, MeasureSectionType.MeasureMode);
                modeSection.Attributes[MeasureParam.IdKey] = mode;
                items.Add(modeSection);
            }

            // appId is the application section name: "Root" for the root level, the folder or app
            // name for the other levels; unknown names map to an empty category.
            string categoryId = TransferConfigCategory(appId);

            // Root folders list their items as child sections; at other levels a folder only names
            // its working items in a ';'-separated attribute.
            if (priorityEnum == DefinitionPriorityEnum.Root)
            {
                var itemsOfFolder = folerSection.Where(x => x.SectionType == MeasureSectionType.Item);
                foreach (var workingItem in itemsOfFolder)
                {
                    string itemName = workingItem.Name;
                    UpdateModeSectionForItemCategory(ref modeSection, itemName, categoryId);
                }
            }
            else
            {
                string workingItems = string.Empty;
                if (folerSection.Attributes.TryGetValue(MeasureParam.WorkingItemsKey, out workingItems) && !string.IsNullOrEmpty(workingItems))
                {
                    // Example: WorkingItems "HC;AC;FL" adds three items to the mode under the same
                    // category id.
                    var itemArray = workingItems.Split(StringSplitChar);
                    foreach (var itemName in itemArray)
                    {
                        UpdateModeSectionForItemCategory(ref modeSection, itemName, categoryId);
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Adds categoryId to the item's categories list inside modeSection, creating the item
        /// section on first sight with IdKey and categories both set.
        /// </summary>
        private void UpdateModeSectionForItemCategory(ref MeasureMetaSection modeSection, string itemId, string categoryId)
        {
            if (modeSection.Count > 0)
            {
                // Items are matched by IdKey; the Count check only skips the search on an empty
                // mode, and both branches create the same new section.
                MeasureMetaSection appSectionGroup = modeSection.FirstOrDefault(x => x.Attributes[MeasureParam.IdKey] == itemId);
                if (appSectionGroup != null)
                {
                    // Contains is a substring test on the joined string, so an id already present
                    // anywhere in it is not appended again.
                    if (string.IsNullOrEmpty(appSectionGroup.Attributes[MeasureParam.CategoriesKey]) ||
                            !appSectionGroup.Attributes[MeasureParam.CategoriesKey].Contains(categoryId))
                    {
                        // Appends with the separator: "Root" followed by category "ABD" gives
                        // "Root;ABD", the form CategoriesOfItem strips and compares.
                        appSectionGroup.Attributes[MeasureParam.CategoriesKey] += StringSplitChar + categoryId;
                    }
                }
                else
                {
                    MeasureMetaSection sectionNew = new MeasureMetaSection(itemId, MeasureSectionType.Item);
                    sectionNew.Attributes[MeasureParam.IdKey] = itemId;
                    sectionNew.Attributes[MeasureParam.CategoriesKey] = categoryId;
                    modeSection.Add(sectionNew);
                }
            }
            else
            {
                MeasureMetaSection sectionNew = new MeasureMetaSection(itemId, MeasureSectionType.Item);
                sectionNew.Attributes[MeasureParam.IdKey] = itemId;
                sectionNew.Attributes[MeasureParam.CategoriesKey] = categoryId;
                modeSection.Add(sectionNew);
            }
        }

        /// <summary>
        /// 将Hmi上配置的Mode信息，转化为应用的Modes信息
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        private string TransferConfigCategory(string id)
        {
            // Maps a configured application or category name to one of the coarse categories, such
            // as "Kidney" to "ABD" or "Fetal Heart" to "CARD"; a null, empty or unknown name
            // returns an empty string.
            if (string.IsNullOrEmpty(id))
            {
                return string.Empty;
            }
            // The table is built once; Add would throw on a repeated key, so every key added below
            // must be distinct.
            if ((null == _mapCategories) || (0 == _mapCategories.Count))
            {
                _mapCategories = new Dictionary<string, string>();
                _mapCategories.Add("Root", "Root");
                _mapCategories.Add("ABD", "ABD");
                _mapCategories.Add("Abdo", "ABD");
                _mapCategories.Add("Abdo Diff", "ABD");
                _mapCategories.Add("Kidney", "ABD");
                _mapCategories.Add("PED", "ABD");
                _mapCategories.Add("Neo Head", "ABD");
                _mapCategories.Add("Ped Hip", "ABD");
                _mapCategories.Add("UR", "ABD");

                _mapCategories.Add("Bladder", "ABD");
                _mapCategories.Add("Prostate", "ABD");
                _mapCategories.Add("CARD", "CARD");
                _mapCategories.Add("GYN", "GYN");
                _mapCategories.Add("Follicle", "GYN");
                _mapCategories.Add("Uterus", "GYN");
                _mapCategories.Add("OB", "OB");
                _mapCategories.Add("OB Early", "OB");
                _mapCategories.Add("OB Late", "OB");
                _mapCategories.Add("OB Mid", "OB");
                _mapCategories.Add("Fetal Heart", "CARD");
                _mapCategories.Add("VAS", "VAS");
                _mapCategories.Add("Carotid", "VAS");
                _mapCategories.Add("TCD", "VAS");
                _mapCategories.Add("SMP", "VAS");
                _mapCategories.Add("MuscSkel", "VAS");
                _mapCategories.Add("Testicle", "VAS");
                _mapCategories.Add("Thyroid", "VAS");

                // In veterinary mode, read from the
                // Product-GeneralSpecification/ApplicableSceneMode setting (default Other), the
                // table is extended with the animal-specific names.
                if (ResourceManager.GetValue("Product-GeneralSpecification",
                        "ApplicableSceneMode",
                        (int) ApplicationMode.Other) == (int) ApplicationMode.Veterinary)
                {
                    // Remaps the existing "OB" entry instead of adding one, so in veterinary mode
                    // "OB", "OB Early" and the others split: plain "OB" gives "REPRO" while "OB
                    // Early" still gives "OB".
                    _mapCategories["OB"] = "REPRO";
                    _mapCategories.Add("REPRO", "REPRO");

                    _mapCategories.Add("REPROCANINE", "REPRO");
                    _mapCategories.Add("REPROFELINE", "REPRO");
                    _mapCategories.Add("OVARY", "GYN");

                    _mapCategories.Add("TENDONVET", "VAS");
                    _mapCategories.Add("SMPCANINE", "VAS");
                    _mapCategories.Add("SMPFELINE", "VAS");

                    _mapCategories.Add("CARDVET", "CARD");
                    _mapCategories.Add("CARDCANINE", "CARD");
                    _mapCategories.Add("CARDFELINE", "CARD");

                    _mapCategories.Add("ABDVET", "ABD");
                    _mapCategories.Add("ABDCANINE", "ABD");
                    _mapCategories.Add("ABDFELINE", "ABD");

                    _mapCategories.Add("ReproBovine", "REPRO");
                    _mapCategories.Add("ReproBigCanine", "REPRO");
                    _mapCategories.Add("ReproNormalCanine", "REPRO");
                    _mapCategories.Add("ReproSmallCanine", "REPRO");
                    _mapCategories.Add("ReproEquine", "REPRO");
                    _mapCategories.Add("ReproBigFeline", "REPRO");
                    _mapCategories.Add("ReproNormalFeline", "REPRO");
                    _mapCategories.Add("ReproSmallFeline", "REPRO");
                    _mapCategories.Add("ReproOvine", "REPRO");
                    _mapCategories.Add("ReproSwine", "REPRO");

                    _mapCategories.Add("AbdBovine", "ABD");
                    _mapCategories.Add("AbdBigCanine", "ABD");
                    _mapCategories.Add("AbdNormalCanine", "ABD");
                    _mapCategories.Add("AbdSmallCanine", "ABD");
                    _mapCategories.Add("AbdEquine", "ABD");
                    _mapCategories.Add("AbdBigFeline", "ABD");
                    _mapCategories.Add("AbdNormalFeline", "ABD");
                    _mapCategories.Add("AbdSmallFeline", "ABD");
                    _mapCategories.Add("AbdOvine", "ABD");
                    _mapCategories.Add("AbdSwine", "ABD");

                    _mapCategories.Add("CardBovine", "CARD");
                    _mapCategories.Add("CardBigCanine", "CARD");
                    _mapCategories.Add("CardNormalCanine", "CARD");
                    _mapCategories.Add("CardSmallCanine", "CARD");
                    _mapCategories.Add("CardEquine", "CARD");
                    _mapCategories.Add("CardBigFeline", "CARD");
                    _mapCategories.Add("CardNormalFeline", "CARD");
                    _mapCategories.Add("CardSmallFeline", "CARD");
                    _mapCategories.Add("CardOvine", "CARD");
                    _mapCategories.Add("CardSwine", "CARD");
                }
            }


            // Lookup is case-sensitive: "ABD" maps, "abd" returns an empty string.
            if (_mapCategories.ContainsKey(id))
            {
                return _mapCategories[id];
            }
            return string.Empty;
        }
        #endregion Statistic Item Categories

        #region Load Meta Files

        /// <summary>
        /// Parses one XML file into an application section named appId: root attributes are copied,
        /// and each child element with an id becomes a mode section.
        /// </summary>
        private MeasureMetaSection LoadAppSection(Stream stream, string appId, string category, string probe = "")
        {
            MeasureMetaSection appSection = new MeasureMetaSection(appId, MeasureSectionType.Application);
            try
            {
                using (StreamReader streamReader = new StreamReader(stream))
                {
                    XmlDocument xmlDocument = new XmlDocument();
                    xmlDocument.Load(streamReader);
                    XmlElement xmlElement = xmlDocument.DocumentElement;
                    // Root element attributes are copied first, so file-level settings such as
                    // WorkingItems-style lists end up on the application section.
                    foreach (XmlNode node in xmlElement.Attributes)
                    {
                        appSection.Attributes[node.Name] = node.Value;
                    }
                    foreach (XmlElement node in xmlElement.ChildNodes)
                    {
                        MeasureMetaSection modeSection = null;
                        // Children without an id return false and are dropped; a mode the section
                        // already Contains is not added twice.
                        if (LoadMeasureModeSection(node, ref modeSection))
                        {
                            if (modeSection != null && !appSection.Contains(modeSection))
                            {
                                appSection.Add(modeSection);
                            }
                        }
                    }

                    // Set after the XML attributes, so the category and probe taken from the
                    // folder or file name override any attribute of the same name in the file.
                    appSection.Attributes[MeasureMetaSection.AppCategoryKey] = category;
                    appSection.Attributes[MeasureMetaSection.AppProbeKey] = probe;
                }
            }
            catch (Exception exception)
            {
                // On a parse error the section is still returned, holding whatever was read before
                // the failure, so callers always cache a non-null section.
                Logger.WriteLineError("App {1} Failed load application section: {0}", exception.Message, appId);
            }
            return appSection;
        }

        /// <summary>
        /// Fills or creates a mode section from node; returns false only for a null node or a
        /// missing id, which makes the caller skip it.
        /// </summary>
        private bool LoadMeasureModeSection(XmlElement node, ref MeasureMetaSection modeSection)
        {
            if (null == node) return false;
            // The id attribute names the new section; the same attribute is also copied into
            // Attributes by the loop below.
            string id = node.GetAttribute(MeasureParam.IdKey);
            if (string.IsNullOrEmpty(id))
                return false;

            // A section passed in by ref is reused and its attributes are overwritten; callers
            // here always pass null, so a fresh one is made.
            if (modeSection == null)
            {
                modeSection = new MeasureMetaSection(id, MeasureSectionType.MeasureMode);
            }
            foreach (XmlNode xmlAttr in node.Attributes)
            {
                modeSection.Attributes[xmlAttr.Name] = xmlAttr.Value;
            }

            // Each child element is read as a folder; children without an id are skipped.
            foreach (XmlElement node1 in node.ChildNodes)
            {
                MeasureMetaSection folderSection = null;

                if (LoadFolderSection(node1, ref folderSection))
                {
                    if (folderSection != null && !modeSection.Contains(folderSection))
                        modeSection.Add(folderSection);
                }

            }
            return true;
        }

        /// <summary>
        /// Same pattern one level down: node becomes a Folder section and each child element is
        /// loaded as an item.
        /// </summary>
        private bool LoadFolderSection(XmlElement node, ref MeasureMetaSection modeSection)
        {
            if (null == node) return false;
            string id = node.GetAttribute(MeasureParam.IdKey);
            if (string.IsNullOrEmpty(id))
                return false;

            if (modeSection == null)
            {
                modeSection = new MeasureMetaSection(id, MeasureSectionType.Folder);
            }

            foreach (XmlNode xmlAttr in node.Attributes)
            {
                modeSection.Attributes[xmlAttr.Name] = xmlAttr.Value;
            }

            foreach (XmlElement node1 in node.ChildNodes)
            {
                MeasureMetaSection measureSection = null;

                // Children are loaded with section type Item, and a folder the mode already
                // Contains is not added again.
                if (LoadMeasureItemSection(node1, ref measureSection, MeasureSectionType.Item))
                {
                    if (measureSection != null && !modeSection.Contains(measureSection))
                        modeSection.Add(measureSection);
                }

            }
            return true;
        }

        /// <summary>
        /// Loads an item and, recursively, its nested Item elements and Calculator blocks; elements
        /// with other names are ignored.
        /// </summary>
        private bool LoadMeasureItemSection(XmlElement node, ref MeasureMetaSection metaSection, MeasureSectionType sectionType = MeasureSectionType.Item)
        {
            if (null == node) return false;
            string id = node.GetAttribute(MeasureParam.IdKey);
            // Items with no id, and items whose id is "EFW", return false and so are left out of
            // the tree.
            if (string.IsNullOrEmpty(id) || id == "EFW")
                return false;

            if (metaSection == null)
            {
                metaSection = new MeasureMetaSection(id, sectionType);
            }
            foreach (XmlNode xmlAttr in node.Attributes)
            {
                metaSection.Attributes[xmlAttr.Name] = xmlAttr.Value;
            }

            // OfType skips text and comment nodes, so only element children are considered.
            foreach (XmlElement node1 in node.ChildNodes.OfType<XmlElement>())
            {
                MeasureMetaSection calculatorSection = null;

                // Calculator blocks need no id; LoadCalculatorSection always names the section
                // "Calculator".
                if (node1.Name == "Calculator")
                {
                    if (LoadCalculatorSection(node1, ref calculatorSection))
                    {
                        if (calculatorSection != null && !metaSection.Contains(calculatorSection))
                            metaSection.Add(calculatorSection);
                    }
                }
                else if (node1.Name == "Item")
                {
                    MeasureMetaSection subItem = null;
                    // Nested items use the default Item type and pass through the same id and
                    // "EFW" checks.
                    if (LoadMeasureItemSection(node1, ref subItem))
                    {
                        if (subItem != null && !metaSection.Contains(subItem))
                            metaSection.Add(subItem);
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Builds a Calculator section from its attributes plus its OutPut and Processor children;
        /// it returns false only for a null node.
        /// </summary>
        private bool LoadCalculatorSection(XmlElement node, ref MeasureMetaSection calculatorSection)
        {
            if (null == node) return false;

            if (calculatorSection == null)
            {
                calculatorSection = new MeasureMetaSection("Calculator", MeasureSectionType.Calculator);
            }
            foreach (XmlNode xmlAttr in node.Attributes)
            {
                calculatorSection.Attributes[xmlAttr.Name] = xmlAttr.Value;
            }

            foreach (XmlElement node1 in node.ChildNodes.OfType<XmlElement>())
            {
                // Only children with a non-empty id are kept, each copying all of its XML
                // attributes; any other element name is ignored.
                if (node1.Name == "OutPut")
                {
                    string id = node1.GetAttribute(MeasureParam.IdKey);
                    if (!string.IsNullOrEmpty(id))
                    {
                        MeasureMetaSection measureSection = new MeasureMetaSection(id, MeasureSectionType.OutPut);
                        foreach (XmlNode xmlAttr in node1.Attributes)
                        {
                            measureSection.Attributes[xmlAttr.Name] = xmlAttr.Value;
                        }
                        if (!calculatorSection.Contains(measureSection))
                        {
                            calculatorSection.Add(measureSection);
                        }
                    }
                }
                else if (node1.Name == "Processor")
                {
                    // Processor children follow the same rule as OutPut, differing only in section
                    // type.
                    string id = node1.GetAttribute(MeasureParam.IdKey);
                    if (!string.IsNullOrEmpty(id))
                    {
                        MeasureMetaSection measureSection = new MeasureMetaSection(id, MeasureSectionType.Processor);
                        foreach (XmlNode xmlAttr in node1.Attributes)
                        {
                            measureSection.Attributes[xmlAttr.Name] = xmlAttr.Value;
                        }
                        if (!calculatorSection.Contains(measureSection))
                        {
                            calculatorSection.Add(measureSection);
                        }
                    }
                }
            }
            return true;
        }

        #endregion LoadMeasureModeSection
        #region Global Setting --->  6-2-2016DApplication
        /// <summary>
        /// Name of the global settings file; used, together with the setting name below, by the
        /// global-settings code outside this part of the class.
        /// </summary>
        private readonly string GlobalSettingsFile = "GlobalSettings";
        private readonly string GlobalSettingName = "GlobalSettings";

        /// <summary>
        /// 注意不要把所有子集都算进去。比如OB的预览界面，比如这些探头特定的归属，都不应该放到全局设置中
        /// </summary>
        readonly Dictionary<DefinitionPriorityEnum, MeasureMetaSection> _globalSettings = new Dictionary<DefinitionPriorityEnum, MeasureMetaSection>();

        #endregion GlobalSettings
        /// <summary>
        /// Read-only view of the CacheMeasureApplication flag, fixed at construction.
        /// </summary>
        public bool IsCacheMeasureApplication
        {
            get { return _isCacheMeasureApplication; }
        }

        /// <summary>
        /// Resolves configuration and paths first, because CacheGlobalSections and CacheAppSections
        /// read _rootPath and _measureServiceImpl.
        /// </summary>
        public MeasureAppMetas(IMeasureService measureService, IProbeManager probeManager)
        {
            // Any value other than "true" (in any case), including the default "false", leaves
            // caching off.
            _isCacheMeasureApplication = string.Equals(ResourceManager.GetValue<string>("FactoryDebug", "CacheMeasureApplication", "false"), "true", StringComparison.OrdinalIgnoreCase);
            _highFrequencyProbes = new string[] { };
            // The probe list is split on spaces with empty entries removed; an empty or missing
            // setting leaves an empty array.
            string probes = ResourceManager.AppSettings("Probes", "HighFrequencyProbes", "");
            if (!string.IsNullOrEmpty(probes))
                _highFrequencyProbes = probes.Split(new string[] { " " }, StringSplitOptions.RemoveEmptyEntries);
            // The configured measure folder, by default "..\etc\measure", is combined with the
            // service root path.
            _rootPath = Path.Combine(ServiceManager.RootPath, ResourceManager.GetValue<string>("PathManager", "MeasureFolder", @"..\etc\measure"));
            _measureServiceImpl = measureService;
            // 这一部分创建了所有应用的meta配置。
            // 不建议也不可能在程序启动时就创建所有的configuration，加载到内存中。
            foreach (var probeApplication in probeManager.PreDefinedApplications)
            {
                foreach (var appElem in probeApplication.Applications)
                {
                    // Reserved applications are left out of the predefined lookup.
                    if (!appElem.IsReserved)
                        _predefinedProbeApplications[appElem.Id] = appElem;
                }
            }
            // Global sections are cached before application sections; both are given the same root
            // path.
            CacheGlobalSections(_rootPath);
            CacheAppSections(_rootPath);
        }

        /// <summary>
        /// 生成一个可写入xml文件的XmlElement，用以写入磁盘文件。
        /// </summary>
        /// <param name="section"></param>
        /// <param name="xmlDocument"></param>
        /// <returns></returns>
        private XmlElement CreateMeasureMetaSectionNode(MeasureMetaSection section, XmlDocument xmlDocument)
        {
            // The element name comes from the section type, so each type round-trips to the
            // element names the loaders expect.
            XmlElement xmlElement = xmlDocument.CreateElement(MeasureSectionTypeEx.ConverterToString(section.SectionType));
            // Calculators get no id attribute, matching LoadCalculatorSection, which names every
            // calculator "Calculator" without reading an id.
            if (section.SectionType != MeasureSectionType.Calculator)
            {
                XmlAttribute xmlAttr = xmlDocument.CreateAttribute(MeasureParam.IdKey);
                xmlAttr.Value = section.Name;
                xmlElement.Attributes.Append(xmlAttr);
            }

            var customAttributes = section.Attributes;
            // Keys are sorted with the default string comparer and copied into a new dictionary in
            // that order before being appended as attributes.
            List<string> attrKeys = new List<string>(section.Attributes.Keys);
            attrKeys.Sort();
            customAttributes = new Dictionary<string, string>();
            foreach (var key in attrKeys)
            {
                customAttributes[key] = section.Attributes[key];
            }
            foreach (var linkedPair in customAttributes)
            {
                XmlAttribute customAttr = xmlDocument.CreateAttribute(linkedPair.Key);
                customAttr.Value = linkedPair.Value;
                xmlElement.Attributes.Append(customAttr);
            }

            // Children are written recursively in the section's own order, so the whole tree below
            // section ends up under the returned element.
            foreach (var section1 in section)
            {
                xmlElement.AppendChild(CreateMeasureMetaSectionNode(section1, xmlDocument));
            }
            return xmlElement;
        }
    }
}
