/*
 * Builds and holds the probe and application configuration for the system. The constructor first
 * resolves a set of resource folders ranked by priority. GetSystemRootCategories then loads the
 * system category list from the highest-ranked folder that yields one. LoadSuportProbeInfos
 * derives the supported probe list from product settings, a special probes file, an exclusion list
 * and shadow-probe pairs. Derived classes supply loading, per-probe file naming, saving and
 * category queries, while this class provides the XML Load/Save helpers and merges tender-mode and
 * saved application data into ProbeAppCategories and ProbeTypeInfos. SetNoProbeConfig fills three
 * static placeholder probes that every instance shares.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Interfaces;
using Alsaren.Models.Base.ParamMetas;
using Alsaren.Mode.Interfaces.ProbeAndApplications;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using System.Text;

namespace Alsaren.Models.Base.ProbeAndApplications
{
    /// <summary>
    /// Derived classes implement Load, the per-priority probe file naming, SaveApplicationsImpl and
    /// the category queries; this base only reads settings and files and keeps the resulting lists.
    /// </summary>
    public abstract class ProbeApplicationConfiguration
    {
        /// <summary>
        /// Folder name used for the FactoryDefault, PackageDefault and OemDefault entries of the
        /// path list.
        /// </summary>
        private static readonly string ProbeAppFolderName = "Probe&Apps";
        /// <summary>
        /// File name looked up in each priority folder by GetSystemRootCategories; the first folder
        /// whose copy loads at least one category wins.
        /// </summary>
        private static readonly string SystemRootAppFileName = "predefinedApplications.xml";

        /// <summary>
        /// 系统一级目录中所有探头和应用配置
        /// </summary>
        private List<ApplicationCategoryInfo> _allCategories;
        /// <summary>
        /// 系统支持的所有探头，key为原始探头名称，value为模拟探头名称
        /// </summary>
        private readonly Dictionary<string, string> _probeMap = new Dictionary<string, string>();
        /// <summary>
        /// 内部测试所用的扩展探头，key为原始探头名称，value为模拟探头名称（数量较少，配置方便）
        /// </summary>
        private readonly Dictionary<string, string> _innerProbe = new Dictionary<string, string>();
        /// <summary>
        /// Starts as an empty list and is later pointed at the same list object that
        /// GetSystemRootCategories caches, so both show the same contents.
        /// </summary>
        public List<ApplicationCategoryInfo> PreApplicationCategoryInfos
        {
            get;
            private set;
        }
        /// <summary>
        /// Key为探头名称，Value为探头所支持的应用类型列表,即数据来自由探头和应用目录下的探头与应用配置文件
        /// </summary>
        public Dictionary<string, List<ApplicationCategoryInfo>> ProbeAppCategories
        {
            get;
            protected set;
        }
        /// <summary>
        /// 探头类型定义列表（包含所有类型， 不论激活与否）
        /// </summary>
        public List<ProbeTypeInfo> ProbeTypeInfos
        {
            get;
            protected set;
        }
        /// <summary>
        /// 探头类型定义值（仅包含系统可使用的探头类型）
        /// </summary>
        public List<ProbeTypeInfo> AvailableProbeTypeInfos
        {
            get;
            protected set;
        }

        /// <summary>
        /// 组态化路径集
        /// </summary>
        public IResourcePathList PathList
        {
            get { return _pathList; }
        }
        private IResourcePathList _pathList;

        /// <summary>
        /// 无探头配置
        /// </summary>
        public static ProbeTypeInfo EmptyProbeTypeInfo;

        /// <summary>
        /// Null until SetNoProbeConfig runs; after that it uses the no-probe image under the name
        /// "Removed".
        /// </summary>
        public static ProbeTypeInfo RemovedProbeTypeInfo;

        /// <summary>
        /// Null until SetNoProbeConfig runs; its image comes from the "Unknown Probe" definition,
        /// or stays an empty string when that definition is not configured.
        /// </summary>
        public static ProbeTypeInfo UnknowProbeTypeInfo;

        /// <summary>
        /// Only allocates empty collections and resolves the path list; no configuration file is
        /// read until Load or one of the protected loaders runs, and every later file lookup
        /// depends on PathList being set here.
        /// </summary>
        public ProbeApplicationConfiguration()
        {
            ProbeAppCategories = new Dictionary<string, List<ApplicationCategoryInfo>>();
            ProbeTypeInfos = new List<ProbeTypeInfo>();
            AvailableProbeTypeInfos = new List<ProbeTypeInfo>();
            PreApplicationCategoryInfos = new List<ApplicationCategoryInfo>();
            // 获取探头与应用配置文件夹列表
            _pathList = ParseProbeAppPathList();
        }

        /// <summary>
        /// Maps each resource priority to a folder. Root is read from settings so tests can point
        /// anywhere; FactoryDefault, PackageDefault and OemDefault share one folder name, and
        /// UserDefined uses the user-defined folder name.
        /// </summary>
        private IResourcePathList ParseProbeAppPathList()
        {
            // Root is a settings value with a relative default; every other priority maps to a
            // folder name that ResourcePathList resolves into an actual path.
            var folderDefinitions = new Dictionary<ResourceDefPriorityEnum, string>
            {
                //测试专用，可指定为任意位置；
                { ResourceDefPriorityEnum.Root, ResourceManager.GetValue<string>("PathManager","ProbeAppFolder",  @"../etc/probe&apps")},
                
                 //PC出厂和PC的用户下使用此文件夹
                { ResourceDefPriorityEnum.FactoryDefault, ProbeAppFolderName },
                { ResourceDefPriorityEnum.PackageDefault, ProbeAppFolderName },
                { ResourceDefPriorityEnum.OemDefault, ProbeAppFolderName},
                
                { ResourceDefPriorityEnum.UserDefined, ProbeApplicationHelper.UserProbeAppFolderName}
            };
            return new ResourcePathList(folderDefinitions, true);
        }
        /// <summary>
        /// 读取系统根目录应用配置文件
        /// </summary>
        /// <returns></returns>
        protected List<ApplicationCategoryInfo> GetSystemRootCategories()
        {
            // _allCategories caches the result. After the first call, later calls return the same
            // list even if nothing was found and it is empty, so the root files are read at most
            // once per instance.
            if (_allCategories == null)
            {
                _allCategories = new List<ApplicationCategoryInfo>();
                var categories = _allCategories;
                // Folders are visited from the highest Priority value down, so a file at a higher
                // level shadows the same file at lower levels.
                var paths = PathList.OrderByDescending(x => x.Priority);
                foreach (var path in paths)
                {
                    var folder = path.Path;
                    // Priorities with no path, or whose folder does not exist, are skipped without
                    // logging.
                    if (string.IsNullOrEmpty(folder) || !AlsarenDirectory.Exists(folder))
                        continue;
                    var filePath = Path.Combine(folder, SystemRootAppFileName);
                    if (AlsarenFile.Exists(filePath))
                    {
                        try
                        {
                            // Load returns null when deserialization fails, and AddRange then
                            // throws ArgumentNullException, which is handled by the catch below
                            // like any other load failure.
                            categories.AddRange(Load<List<ApplicationCategoryInfo>>(filePath));
                            // This assigns the same list object as the cache, not a copy, so later
                            // changes to one show in the other.
                            PreApplicationCategoryInfos = categories;
                            Logger.ForceWriteLine("Load Probe Categories from file:{0}", filePath);
                            // Stamps each loaded application with the priority of the folder it
                            // came from; applications from folders that failed to load never get
                            // here.
                            foreach (var c in categories)
                            {
                                foreach (var a in c.Applications)
                                {
                                    a.Priority = path.Priority;
                                }
                            }
                        }
                        catch (Exception exp)
                        {
                            // A failed load discards anything partly added, leaving the count at
                            // zero so the loop goes on to the next lower folder.
                            categories.Clear();
                            Logger.WriteLineError("Failed load Probe Categories from file:{0}.ex:{1}", filePath, exp);
                        }

                        // Scanning stops only when something was loaded; an existing but empty
                        // file lets lower folders be tried.
                        if (categories.Count > 0)
                            break;
                    }
                }
            }
            return _allCategories;
        }

        /// <summary>
        /// 如果是在培训模式重新加载，则将自定义应用应用里的Prefered更新。
        /// </summary>
        /// <param name="categories"></param>
        protected void UpdateTenderModeApplications(List<ApplicationCategoryInfo> categories, string fileName)
        {
            // Does nothing unless a tend manager service is registered and reports tend mode, and
            // the given file exists; in every other case categories is left as it was.
            var tenderManager = ServiceManager.Instance.GetService<ITendManager>();
            if (tenderManager == null || !tenderManager.IsTendMode) return;
            if (!AlsarenFile.Exists(fileName)) return;

            try
            {
                var categoriesForTenderMode = Load<List<ApplicationCategoryInfo>>(fileName);
                foreach (var tenderModeCategory in categoriesForTenderMode)
                {
                    // Categories in the tend file without applications are ignored, so they
                    // neither add nor clear anything.
                    if (tenderModeCategory.Applications == null || tenderModeCategory.Applications.Count <= 0)
                        continue;
                    // Categories are matched by Id. An unknown category is appended whole, a known
                    // one with no application list takes the tend list as it is, and otherwise
                    // applications are merged one by one.
                    var exists = categories.FirstOrDefault(x => x.Id == tenderModeCategory.Id);
                    if (exists == null)
                    {
                        categories.Add(tenderModeCategory);
                    }
                    else
                    {
                        if (exists.Applications == null)
                        {
                            exists.Applications = tenderModeCategory.Applications;
                        }
                        else
                        {
                            foreach (var tenderModeApplication in tenderModeCategory.Applications)
                            {
                                // Applications are matched by Id. A match is updated in place so
                                // existing references stay valid; anything else is appended.
                                // Example: existing A,B merged with tend B',C gives A, B (now
                                // holding B' values), C.
                                var toUpdate = exists.Applications.FirstOrDefault(x => x.Id == tenderModeApplication.Id);
                                if (toUpdate == null)
                                {
                                    exists.Applications.Add(tenderModeApplication);
                                }
                                else
                                {
                                    UpdateApplicationInfo(toUpdate, tenderModeApplication);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                // Failures are only logged; merges applied before the exception stay in
                // categories.
                Logger.WriteLineError("Load tender mode applications failed. ex:{0}", exp);
            }
        }


        /// <summary>
        /// Copies the listed identity and state fields onto synchTo in place, so holders of that
        /// object see the new values; fields not listed here, such as Priority, keep their old
        /// values. Nothing happens when either argument is null.
        /// </summary>
        protected void UpdateApplicationInfo(ApplicationInfo synchTo, ApplicationInfo synchFrom)
        {
            if (synchTo != null && synchFrom != null)
            {
                synchTo.CategoryName = synchFrom.CategoryName;
                synchTo.Id = synchFrom.Id;
                synchTo.IsUserDefined = synchFrom.IsUserDefined;
                synchTo.Name = synchFrom.Name;
                synchTo.OriginalId = synchFrom.OriginalId;
                synchTo.IsPreferred = synchFrom.IsPreferred;
                synchTo.IsRenamed = synchFrom.IsRenamed;
                synchTo.IsHidden = synchFrom.IsHidden;
                synchTo.IsEnabled = synchFrom.IsEnabled;
                synchTo.SystemHQId = synchFrom.SystemHQId;
                synchTo.IsEnabledChanged = synchFrom.IsEnabledChanged;
                synchTo.GroupId = synchFrom.GroupId;
                synchTo.SupportPresetIIRename = synchFrom.SupportPresetIIRename;
            }
        }

        /// <summary>
        /// 获取用户自定义应用配置探头列表
        /// </summary>
        /// <param name="folder"></param>
        public abstract Dictionary<string, List<ApplicationCategoryInfo>> GetUserdefinedProbeAppCategoriesFromFolder(
            string folder);

        /// <summary>
        /// Opens the file read-only with shared read access and deserializes it as T. A
        /// deserialization error is logged and gives default(T), which is null for lists, while an
        /// error opening the file is not caught and reaches the caller.
        /// </summary>
        protected T Load<T>(string fileName)
        {
            using (var fs = new AlsarenFileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                using (var reader = XmlReader.Create(fs))
                {
                    try
                    {
                        var serializer = new XmlSerializer(typeof (T));
                        return (T)serializer.Deserialize(reader);
                    }
                    catch (Exception exp)
                    {
                        Logger.WriteLineError("Deserialize exception with file {0}, exception:{1}", fileName, exp);
                        return default(T);
                    }
                }
            }
        }

        /// <summary>
        /// FileMode.Create truncates an existing file before writing, and WriteThrough asks the OS
        /// to write without caching. A serialization exception is logged, not rethrown, so whatever
        /// was written before it stays in the file; errors opening the file reach the caller.
        /// </summary>
        protected void Save<T>(string fileName, T t)
        {
            using (var fs = new AlsarenFileStream(fileName, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite, 1024 * 64, FileOptions.WriteThrough))
            {
                try
                {
                    var serializer = new XmlSerializer(typeof(T));
                    serializer.Serialize(fs, t);
                }
                catch (Exception exp)
                {
                    Logger.WriteLineError("Serialize exception with file {0}. ex:{1}", fs.Name, exp);
                }
            }
        }

        public abstract void Load();

        /// <summary>
        /// 加载"SpecialProbes.ini"
        /// </summary>
        /// <returns></returns>
        private static string LoadSpecifiedProbe()
        {
            // The file path comes from PathManager settings; a missing file gives an empty string,
            // meaning no special probes.
            var filePath = ResourceManager.GetValue<string>("PathManager", "SpecialProbes", "d:/SpecialProbes.ini");
            if (!AlsarenFile.Exists(filePath))
                return string.Empty;
            try
            {
                using (var fs = new AlsarenFileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    var metaLoader = new ParameterMetaLoader();
                    // Returns the value of the first SpecialProbes key inside a Probes section,
                    // with both names matched case-insensitively; any parse error is logged and
                    // yields an empty string.
                    var allValues = metaLoader.LoadDefaultValues(fs, true);
                    foreach (var section in allValues)
                    {
                        if (string.Equals(section.Name, "Probes", StringComparison.OrdinalIgnoreCase))
                        {
                            foreach (var kv in section.Parameters)
                            {
                                if (string.Equals(kv.Key, "SpecialProbes", StringComparison.OrdinalIgnoreCase))
                                    return kv.Value;
                            }
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                Logger.WriteLineError("Failed to load special probes,detail {0}", exp.Message);
            }
            return string.Empty;
        }

        /// <summary>
        /// Does not use or change _probeMap. It parses the space-separated AllAvailableProbes
        /// setting and returns one ProbeTypeInfo per name with a parseable ProbeDefinition entry.
        /// Example: "A B" where only A has a definition gives a one-element array.
        /// </summary>
        public ProbeTypeInfo[] LoadAvailableProbeInfos()
        {
            var allAvailableProbeString = ResourceManager.AppSettings("Probes", "AllAvailableProbes", "");
            var allAvailableProbes = new Dictionary<string, string>();
            AddProbes(allAvailableProbes, allAvailableProbeString, ProbeOptions.AllAvailable);

            var probeTypeInfoList = ParseSuportProbes(allAvailableProbes);
            return probeTypeInfoList.ToArray();
        }

        /// <summary>
        /// True only when ReadDongle is 0 (default 1) and AcqParamsTest is 1 (default 0), so with
        /// neither setting present it is false. While true, LoadSuportProbeInfos ignores the
        /// product specification.
        /// </summary>
        public static bool AcqParamsTest()
        {
            return ResourceManager.GetValue("FactoryDebug", "ReadDongle", 1) == 0 &&
                   ResourceManager.GetValue("FactoryDebug", "AcqParamsTest", 0) == 1;
        }

        /// <summary>
        /// Looks up the shadow-probe map that LoadSuportProbeInfos fills; before that runs, it
        /// finds nothing.
        /// </summary>
        public bool InnerSupport(string key, out string value)
        {
            return _innerProbe.TryGetValue(key, out value);
        }
        /// <summary>
        /// 系统支持探头信息列表
        /// </summary>
        /// <returns></returns>
        protected List<ProbeTypeInfo> LoadSuportProbeInfos()
        {
            // Each call rebuilds both maps from scratch, so results from an earlier call do not
            // linger.
            _probeMap.Clear();
            _innerProbe.Clear();

            // Maps option code to label. It decides which ProbeSpecification entries are accepted
            // and is written to the log; Standard is always accepted.
            var probeOptions = new Dictionary<string, string>
                                   {
                                       {ProbeOptions.Standard, "Standard"}
                                   };

            // 获取可使用探头列表定义
            var productSpecification = ResourceManager.AppSetting("Product-ProbeSpecification");

            // AllowSpecifiedSettings selects this branch even in preset mode; AcqParamsTest always
            // falls back to all available probes.
            if ((ResourceManager.GetValue<bool>("Product-GeneralSpecification", "AllowSpecifiedSettings", false) || (!PathList.PresetMode && productSpecification != null && productSpecification.Count != 0)) && !AcqParamsTest())
            {
                // 按ProbeSpecification.ini中文件进行读取
                if (ResourceManager.GetValue<int>("Product-OptionalFeatures", "Enable Optional Probes", 0) == 1)
                {
                    //  开心 标配探头与附件探头显示探头的可选项
                    probeOptions.Add(ProbeOptions.Optional, "Optional");
                }

                // Additional is enabled independently of Optional; either, both or neither may be
                // added.
                if (ResourceManager.GetValue<int>("Product-OptionalFeatures", "Enable Additional Probes", 0) == 1)
                {                   
                    //  开心 标配探头、附件探头，额外探头同时显示并显示探头的额外探头的可选项
                    probeOptions.Add(ProbeOptions.Additional, "Additional");                    
                }

                // license探头
                if (AlsarenFile.Exists(Path.Combine(ServiceManager.RootPath, ResourceManager.GetValue<string>("PathManager", "ProbesLicence", "D:/ProbesLicence.dat"))))
                {
                    // Only the existence of the licence file under RootPath is checked, not its
                    // content.
                    probeOptions.Add(ProbeOptions.License, "License");
                }

                // The specification can be null when AllowSpecifiedSettings forced this branch. In
                // that case _probeMap stays empty here and only special probes can fill it before
                // the empty-map check below.
                if (productSpecification != null)
                {
                    foreach (var probe in productSpecification)
                    {
                        // An entry is kept only when its value is one of the enabled option codes.
                        // Example: with optional probes disabled, an entry tagged with the
                        // Optional code is dropped.
                        if (probeOptions.ContainsKey(probe.Value))
                        {
                            //更新_probeMap中探头属性
                            _probeMap[probe.Key] = probe.Value;
                        }
                    }
                }
            }
            else
            {
                // 获取系统支持全部探头名称
                probeOptions[ProbeOptions.AllAvailable] = "AllAvailable";

                // Fallback branch, used without a specification or while AcqParamsTest is true:
                // every name in AllAvailableProbes is tagged AllAvailable.
                var allAvailableProbeString = ResourceManager.AppSettings("Probes", "AllAvailableProbes", "");
                AddProbes(_probeMap, allAvailableProbeString, ProbeOptions.AllAvailable);

                if (productSpecification == null || productSpecification.Count == 0)
                {
                    Logger.WriteLineError("Failed parse ProbeSpecification, use all availableProbes!");
                }
            }

            // 加载特殊Probe, 保证"SpecialProbes.ini"配置最终有效（当特殊探头和产品探头冲突时）
            string specialProbeString = LoadSpecifiedProbe();
            // Special probes are applied after the product list, and AddProbes overwrites, so a
            // name listed in both ends up tagged Special.
            if (!string.IsNullOrEmpty(specialProbeString))
            {
                probeOptions.Add(ProbeOptions.Special, "Special");
                AddProbes(_probeMap, specialProbeString, ProbeOptions.Special);
            }

            // Applied after the special probes, so names listed here are removed even when the
            // special file adds them.
            var notSupport = ResourceManager.AppSettings("Product-GeneralSpecification", "NotSupportProbes", "");
            if (!string.IsNullOrEmpty(notSupport))
            {
                var all = notSupport.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                foreach (var a in all)
                {
                    string value;
                    if (_probeMap.TryGetValue(a, out value))
                    {
                        _probeMap.Remove(a);
                    }
                }

                Logger.ForceWriteLine("Remove NotSupportProbes:{0}", notSupport);
            }

            // 加载影子探头(如XP单家体探头系列和双家体探头系列)
            var shadowExtendSections = ResourceManager.AppSetting("Probe-ShadowExtendProbes");
            // Each entry pairs a probe name (key) with its shadow probe name (value); nothing
            // changes when both or neither are already supported.
            if (shadowExtendSections != null)
            {
                // 影子探头公用一个图像处理应用配置
                foreach (var kv in shadowExtendSections)
                {
                    var thisContains = _probeMap.TryGetValue(kv.Key, out string thisValue);
                    var shadowContains = _probeMap.TryGetValue(kv.Value, out string shadowValue);

                    // Only the key probe is supported, so the shadow is added to _probeMap tagged
                    // Inner, and _innerProbe maps the shadow back to the key probe for
                    // InnerSupport.
                    if (thisContains && !shadowContains)
                    {
                        _probeMap[kv.Value] = ProbeOptions.Inner;
                        _innerProbe[kv.Value] = kv.Key;
                        probeOptions[ProbeOptions.Inner] = "Inner";
                    }
                    else if (shadowContains && !thisContains)
                    {
                        // Only the shadow is supported, so the key probe is recorded in
                        // _innerProbe, mapped to itself, but is not added to _probeMap and gets no
                        // ProbeTypeInfo here.
                        _innerProbe[kv.Key] = kv.Key;
                        probeOptions[ProbeOptions.Inner] = "Inner";
                    }
                }
            }

            // An empty map after all filtering is fatal: it is logged and thrown as
            // NotSupportedException, which callers must expect.
            if (_probeMap.Count == 0)
            {
                Logger.WriteLineError("No probe can support");
                throw new NotSupportedException("No probe can support");
            }

            // Builds one log entry listing the enabled options, then each probe that parsed
            // together with its option code.
            var retBuff = new StringBuilder();
            retBuff.Append("Supported probes:");
            foreach (var kv in probeOptions)
            {
                retBuff.AppendFormat("\t {0}:{1}", kv.Key, kv.Value);
            }
            retBuff.AppendLine();

            var probeTypeInfoList = new List<ProbeTypeInfo>();
            foreach (var kv in _probeMap)
            {
                // Probes without a ProbeDefinition entry, or whose parse returns null, are logged
                // and left out, so the returned list can be shorter than _probeMap.
                var probeDefinition = this.GetProbeDefinition(kv.Key);
                if (!string.IsNullOrEmpty(probeDefinition))
                {
                    var probeTypeInfo = ParseProbeDefinition(probeDefinition, kv.Key);
                    if (probeTypeInfo != null)
                    {
                        probeTypeInfoList.Add(probeTypeInfo);
                        retBuff.AppendLine(string.Format("\t{0} : {1}", kv.Key, kv.Value));
                    }
                    else
                    {
                        Logger.WriteLineError("Failed ParseProbeDefinition. {0}", kv.Key);
                    }
                }
                else
                {
                    Logger.WriteLineError("Failed GetProbeDefinition. {0}", kv.Key);
                }
            }
            Logger.ForceWriteLine(retBuff.ToString());

            return probeTypeInfoList;
        }
        /// <summary>
        /// Splits on spaces, dropping empty entries, and sets each name's option, overwriting any
        /// earlier option for that name. Null or empty input adds nothing, and without an option
        /// argument names are tagged NotSupport.
        /// </summary>
        private void AddProbes(Dictionary<string, string> probeTypeInfoList, string probeNames, string probeOption = ProbeOptions.NotSupport)
        {
            if (!string.IsNullOrEmpty(probeNames))
            {
                var all = probeNames.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                foreach (var c in all)
                {
                    probeTypeInfoList[c] = probeOption;
                }
            }
        }

        /// <summary>
        /// 从探头定义内容转换为ProbeTypeInfo对象
        /// </summary>
        /// <param name="probeDefinition"></param>
        /// <param name="probeName"></param>
        /// <returns></returns>
        protected virtual ProbeTypeInfo ParseProbeDefinition(string probeDefinition, string probeName)
        {
            // Returns null only for an empty definition; otherwise a ProbeTypeInfo is returned
            // even when no pair matched.
            ProbeTypeInfo probeTypeInfo = null;
            if (!string.IsNullOrEmpty(probeDefinition))
            {
                probeTypeInfo = new ProbeTypeInfo(ApplicationInfoProvider.Instance);
                // Definitions are comma-separated key:value pairs. Example: "id:X,4D:1,foo:bar"
                // gives Id X and Support4DMode true, and the unknown key foo is ignored.
                var parts = probeDefinition.Split(new[] {','});
                foreach (var part in parts)
                {
                    var strings = part.Split(new[] {':'});
                    // A pair is used only when it splits into exactly two parts with a non-empty
                    // value, so a value containing ':' is skipped. Name is set only once a
                    // well-formed pair is seen.
                    if (strings.Length == 2 && !string.IsNullOrEmpty(strings[1]))
                    {
                        probeTypeInfo.Name = probeName;
                        // Keys are compared case-sensitively, and flag fields become true only for
                        // the exact value "1".
                        if (strings[0] == "id")
                        {
                            probeTypeInfo.Id = strings[1];
                        }
                        else if (strings[0] == "icon")
                        {
                            probeTypeInfo.DisplayImage = strings[1];
                        }
                        else if (strings[0] == "app")
                        {
                            probeTypeInfo.Application = strings[1];
                        }
                        else if (strings[0] == "categories")
                        {
                            probeTypeInfo.ApplicationCategories = strings[1];
                        }
                        else if (strings[0] == "4D")
                        {
                            probeTypeInfo.Support4DMode = strings[1] == "1";
                        }
                        else if (strings[0] == "superWidth")
                        {
                            probeTypeInfo.SuperWidth = strings[1] == "1";
                        }
                        else if (strings[0] == "IsTeeProbe")
                        {
                            probeTypeInfo.IsTeeProbe = strings[1] == "1";
                        }
                        else if (strings[0] == "SupportTemperatureSensor")
                        {
                            probeTypeInfo.SupportTemperatureSensor = strings[1] == "1";
                        }
                        else if (strings[0] == "biPlaneId")
                        {
                            probeTypeInfo.BiPlaneId = strings[1];
                        }
                        else if (strings[0] == "isPencil")
                        {
                            probeTypeInfo.IsPencil = strings[1] == "1";
                        }
                        else if (strings[0] == "free3d")
                        {
                            probeTypeInfo.SupportFree3D = strings[1] == "1";
                        }
                    }
                }
            }
            return probeTypeInfo;
        }
        /// <summary>
        /// Reads the ProbeDefinition settings entry named after the probe; an empty string means
        /// the probe has no definition.
        /// </summary>
        private string GetProbeDefinition(string probe)
        {
            var probeDefinition = ResourceManager.AppSettings("ProbeDefinition", probe, string.Empty);
            return probeDefinition;
        }

        /// <summary>
        /// 获取支持探头列表
        /// </summary>
        /// <param name="probeMap"></param>
        /// <returns></returns>
        private List<ProbeTypeInfo> ParseSuportProbes(Dictionary<string, string> probeMap)
        {
            // Same parsing as the end of LoadSuportProbeInfos, but failures are skipped without
            // logging.
            var probeTypeInfoList = new List<ProbeTypeInfo>();
            foreach (var probeName in probeMap.Keys)
            {
                string probeDefinition = GetProbeDefinition(probeName);
                if (!string.IsNullOrEmpty(probeDefinition))
                {
                    var probeTypeInfo = ParseProbeDefinition(probeDefinition, probeName);
                    if (probeTypeInfo != null)
                    {
                        probeTypeInfoList.Add(probeTypeInfo);
                    }
                }
            }
            return probeTypeInfoList;
        }

        /// <summary>
        /// 设置无探头和未知探头对象
        /// </summary>
        protected void SetNoProbeConfig()
        {
            // Fallback image for the no-probe and removed entries when no "No Probe" definition is
            // configured.
            var displayImage = "default.png";
            var displayImageUnknow = string.Empty;

            var probeDefinition = ResourceManager.AppSettings("ProbeDefinition", "No Probe", string.Empty);
            // An unconfigured definition makes ParseProbeDefinition return null, which keeps the
            // fallback image; only DisplayImage is taken from the result.
            var probeTypeInfo = ParseProbeDefinition(probeDefinition, string.Empty);
            if (probeTypeInfo != null)
            {
                displayImage = probeTypeInfo.DisplayImage;
            }

            probeDefinition = ResourceManager.AppSettings("ProbeDefinition", "Unknown Probe", string.Empty);
            probeTypeInfo = ParseProbeDefinition(probeDefinition, string.Empty);
            if (probeTypeInfo != null)
            {
                displayImageUnknow = probeTypeInfo.DisplayImage;
            }

            // The three placeholders are static, so calling this on any instance replaces them for
            // all instances; the empty and removed entries share one image.
            EmptyProbeTypeInfo = new ProbeTypeInfo(ApplicationInfoProvider.Instance)
            {
                DisplayImage = displayImage,
                Name = "No Probe"
            };

            RemovedProbeTypeInfo = new ProbeTypeInfo(ApplicationInfoProvider.Instance)
            {
                DisplayImage = displayImage,
                Name = "Removed"
            };

            UnknowProbeTypeInfo = new ProbeTypeInfo(ApplicationInfoProvider.Instance)
            {
                DisplayImage = displayImageUnknow,
                Name = "Unknown Probe"
            };
        }

        protected abstract string GetProbeAppFileName(ResourceDefPriorityEnum priority, string probeName);

        /// <summary>
        /// Writes to the file GetProbeAppFileName gives for the current SaveToPath priority. An
        /// empty category list deletes that file instead of writing an empty one.
        /// </summary>
        public void SaveApplications(string probeName, List<ApplicationCategoryInfo> categories)
        {
            // 保存exam config
            var fileName = Path.Combine(PathList.SaveToPath.Path, GetProbeAppFileName(PathList.SaveToPath.Priority, probeName));
            if (categories.Count == 0)
            {
                if (AlsarenFile.Exists(fileName))
                {
                    AlsarenFile.Delete(fileName);
                }
            }
            else
            {
                // The target folder is created before saving; a file name with no directory part
                // is only logged and nothing is written.
                var filePath = Path.GetDirectoryName(fileName);
                if (!String.IsNullOrEmpty(filePath))
                {
                    AlsarenDirectory.CreateDirectory(filePath);
                    SaveApplicationsImpl(fileName, categories);
                }
                else
                {
                    Logger.WriteLineError("Failed get destination folder path for save probe application :{0}", fileName);
                }
            }

            // 获取内存中的数据
            List<ApplicationCategoryInfo> collection;
            // The in-memory copy is synced even when the write was skipped. Categories and
            // applications not already in memory are not added, and only matching ones are updated
            // by Id.
            if (ProbeAppCategories.TryGetValue(probeName, out collection) &&
                collection != null)
            {
                var preferedApp = string.Empty;
                foreach (var category in categories)
                {
                    var current = collection.FirstOrDefault(x => x.Id == category.Id);
                    if (current == null)
                        continue;
                    foreach (var applciation in category.Applications)
                    {
                        var currentApp = current.Applications.FirstOrDefault(x => x.Id == applciation.Id);
                        if (currentApp == null)
                            continue;
                        UpdateApplicationInfo(currentApp, applciation);
                        // Checked after the copy, so it reflects the saved value. When several are
                        // preferred, the last one in iteration order becomes the probe's
                        // PreferredApplication; when none is, the previous value is kept.
                        if (currentApp.IsPreferred)
                        {
                            preferedApp = applciation.Id;
                        }
                    }
                }

                // 探头类型定义列表（包含所有类型， 不论激活与否）
                var currentProbe = ProbeTypeInfos.FirstOrDefault(x => x.Name == probeName);
                if (currentProbe != null && !string.IsNullOrEmpty(preferedApp))
                {
                    currentProbe.PreferredApplication = preferedApp;
                }
            }
        }

        protected abstract void SaveApplicationsImpl(string filePath, List<ApplicationCategoryInfo> categories);

        /// <summary>
        /// Deletes the probe's saved file at the current save priority, then asks the parameters
        /// service to delete presets for the probe, passing app, which is null by default.
        /// </summary>
        public void DeleteApplications(string probeName, ApplicationInfo app = null)
        {
            try
            {
                var fileName = Path.Combine(PathList.SaveToPath.Path, GetProbeAppFileName(PathList.SaveToPath.Priority, probeName));
                if (AlsarenFile.Exists(fileName))
                {
                    AlsarenFile.Delete(fileName);
                }

                // Only at the UserDefined level: the folder is removed without recursion, and only
                // when it has no top-level files left.
                if (PathList.SaveToPath.Priority == ResourceDefPriorityEnum.UserDefined)
                {
                    //删除空目录，确保不存在位置于系统区的空的probe & app目录
                    if (AlsarenDirectory.GetFiles(PathList.SaveToPath.Path, "*", SearchOption.TopDirectoryOnly).Length == 0)
                    {
                        AlsarenDirectory.Delete(PathList.SaveToPath.Path, false);
                    }
                }
            }
            catch (Exception exp)
            {
                // File errors are only logged, so the preset deletion below still runs.
                Logger.WriteLineError("Failed to delete userdefined applications for :{0}.ex:{1}", probeName, exp);
            }
            
            // Skipped when no parameters service is registered.
            var service = ServiceManager.Instance.GetService<IParametersService>();
            if (service != null)
            {
                service.DeletePresets(probeName, app);
            }
        }

        public abstract void DeleteApplication(string probeName, ApplicationInfo app);

        public abstract bool CheckCategoryAvailable(string categoryId);

        public abstract IList<string> GetAppNameByLocalLanguage(string keywords);

        protected abstract IList<ApplicationCategoryInfo> UpdateProbeCategories(ProbeTypeInfo probeTypeInfo);

        /// <summary>
        /// String codes stored as values in the probe maps and as keys in probeOptions; a
        /// ProbeSpecification entry is accepted only when its value equals an enabled code.
        /// </summary>
        private static class ProbeOptions
        {
            //Probe&Apps默认配置探头
            public const string AllAvailable = "100";

            /// <summary>
            /// Default tag used by AddProbes when no option is passed.
            /// </summary>
            public const string NotSupport = "0";
            public const string Standard = "1";
            public const string Optional = "2";
            public const string Additional = "3";
            public const string Special = "4";
            public const string License = "5";

            //用于内部测试所用的扩展探头（数量较少，配置方便）
            public const string Inner = "10";
        }
    }
}
