/*
 * Builds the parameter definitions and default values for one mode folder by stacking layers: a
 * Root layer read from the folder itself, a Probe layer per subfolder of probes, a GlobalApp layer
 * per subfolder of applications, and a ProbeApp layer loaded for a given probe on demand. Each
 * layer lives in _map (definitions from .tbl files) and _defaultValueMap (defaults from .ini
 * files), keyed by priority and then by the string GetKey builds. Reload caches the shared layers
 * once, then loads the probe's ProbeApp files, and an optional product folder overlays same-named
 * entries. Lookups see only what Reload has loaded and resolve each name from GlobalApp down to
 * Root, keeping the first hit.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;

using Alsaren.Infrastructure;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Modes;
using Alsaren.Models.Base.Parameters;

namespace Alsaren.Models.Base.ParamMetas
{
    public class ParameterMetas : IParameterMetas
    {
        /// <summary>
        /// Read once per process; when true, every section and entry that an overlay file redefines
        /// is logged during loading.
        /// </summary>
        private static readonly bool DebugLoadBehaviour = ResourceManager.GetValue("FactoryDebug", "MetaLoadDebug", false);
        private static MetaNameComparer _metaNameComparer = new MetaNameComparer();
        private string _rootPath;
        /// <summary>
        /// Priority, then a key built by GetKey or taken from a folder name, then the default-value
        /// sections parsed from the .ini file for that key.
        /// </summary>
        private Dictionary<ParameterMetaPriority, AppParamDefaultValueSectionMap> _defaultValueMap = new Dictionary<ParameterMetaPriority, AppParamDefaultValueSectionMap>();
        /// <summary>
        /// Same two-level shape as _defaultValueMap but holding definitions from .tbl files. A
        /// priority counts as cached once it has an entry here, even an empty one, which is what
        /// CacheAsNeeded checks.
        /// </summary>
        private Dictionary<ParameterMetaPriority, AppParamMetaSectionMap> _map = new Dictionary<ParameterMetaPriority, AppParamMetaSectionMap>();
        private string DefaultExt = ".ini";
        private string DefinitionExt = ".tbl";

        public ParameterMetas(string rootPath)
        {
            _rootPath = rootPath;
        }

        /// <summary>
        /// Only the Root layer's single entry under the empty key is searched; a section present
        /// only in a probe or application layer returns false.
        /// </summary>
        private bool ContainsSectionInRoot(string sectionName)
        {
            AppParamMetaSectionMap rootMap = null;
            if (_map.TryGetValue(ParameterMetaPriorities.Root, out rootMap))
            {
                List<ParamMetaSection> list = null;
                if (rootMap.TryGetValue(string.Empty, out list))
                {
                    if (list.Find(x => x.Name == sectionName) != null)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Fills one name-keyed dictionary from four layers in turn; an entry is added only when
        /// its name is not yet present, so the first layer wins. Example: if Gain is defined in
        /// GlobalApp and in Root, the GlobalApp definition is returned and the Root one ignored.
        /// Layers, keys or sections missing from the maps are skipped.
        /// </summary>
        public ParamMetaSection GetUpdatedParameters(string sectionName, IProbe probe)
        {
            Dictionary<string, ParameterMeta> definitions = new Dictionary<string, ParameterMeta>();

            ParamMetaSection retSection = new ParamMetaSection(sectionName);

            GenerateSection(sectionName, definitions, probe, ParameterMetaPriorities.GlobalApp);
            GenerateSection(sectionName, definitions, probe, ParameterMetaPriorities.ProbeApp);
            GenerateSection(sectionName, definitions, probe, ParameterMetaPriorities.Probe);
            GenerateSection(sectionName, definitions, probe, ParameterMetaPriorities.Root);

            retSection.Params.AddRange(definitions.Values);
            return retSection;
        }

        /// <summary>
        /// Same first-wins order as GetUpdatedParameters, but writes into the caller's dictionary,
        /// so keys already present before the call are never overwritten.
        /// </summary>
        public void GetUpdatedDefaults(Dictionary<string, DefaultValueToken> defaultValues, string sectionName, IProbe probe)
        {
            UpdateDefaultValue(sectionName, defaultValues, probe, ParameterMetaPriorities.GlobalApp);
            UpdateDefaultValue(sectionName, defaultValues, probe, ParameterMetaPriorities.ProbeApp);
            UpdateDefaultValue(sectionName, defaultValues, probe, ParameterMetaPriorities.Probe);
            UpdateDefaultValue(sectionName, defaultValues, probe, ParameterMetaPriorities.Root);
        }

        /// <summary>
        /// Chooses a source per section: the common metas when their Root layer defines that
        /// section, otherwise the mode-specific metas. A section found in neither still yields an
        /// empty ParamMetaSection with that name.
        /// </summary>
        public static List<ParamMetaSection> MergeMetas(ParameterMetas commonMetas, ParameterMetas parameterMetas, IProbe probe, string[] sectionNames)
        {
            List<ParamMetaSection> sections = new List<ParamMetaSection>();

            foreach (var section in sectionNames)
            {
                ParamMetaSection tempSection;

                if (commonMetas != null && commonMetas.ContainsSectionInRoot(section))
                {
                    tempSection = commonMetas.GetUpdatedParameters(section, probe);
                }
                else
                {
                    tempSection = parameterMetas.GetUpdatedParameters(section, probe);
                }

                sections.Add(tempSection);
            }

            return sections;
        }

        public static Dictionary<string, DefaultValueToken> MergeDefaultValues(ParameterMetas commonMetas, ParameterMetas parameterMetas, IProbe probe, string[] sectionNames)
        {
            // One dictionary is shared across all sections, so when two listed sections define the
            // same key, the value from the section listed first is kept.
            Dictionary<string, DefaultValueToken> values = new Dictionary<string, DefaultValueToken>();

            foreach (var section in sectionNames)
            {
                if (commonMetas != null && commonMetas.ContainsSectionInRoot(section))
                {
                    commonMetas.GetUpdatedDefaults(values, section, probe);
                }
                else
                {
                    parameterMetas.GetUpdatedDefaults(values, section, probe);
                }
            }

            return values;
        }

        /// <summary>
        /// Adds the named section's defaults from one layer for this probe's key, skipping keys an
        /// earlier layer already supplied; a missing layer, key or section adds nothing.
        /// </summary>
        private void UpdateDefaultValue(string section, Dictionary<string, DefaultValueToken> defaultValues, IProbe probe, ParameterMetaPriority priority)
        {
            AppParamDefaultValueSectionMap map;
            if (_defaultValueMap.TryGetValue(priority, out map))
            {
                string key = GetKey(probe, priority);

                List<ParamDefaultValueSection> sections;
                if (map.TryGetValue(key, out sections))
                {
                    {
                        var paramSection = sections.FirstOrDefault(match => match.Name == section);
                        if (paramSection != null)
                        {
                            foreach (var pair in paramSection.Parameters)
                            {
                                if (!defaultValues.ContainsKey(pair.Key))
                                {
                                    // Each token records key, value, section and the layer it came
                                    // from, so callers can tell which priority supplied the value.
                                    defaultValues[pair.Key] = new DefaultValueToken(pair.Key, pair.Value, paramSection.Name, priority);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Copies the named section's definitions from one layer into definitions, keeping any name
        /// already present; the ParameterMeta instances themselves are shared with the layer, not
        /// copied.
        /// </summary>
        private void GenerateSection(string sectionName, Dictionary<string, ParameterMeta> definitions, IProbe probe, ParameterMetaPriority priority)
        {
            AppParamMetaSectionMap globalAppMap;
            if (_map.TryGetValue(priority, out globalAppMap))
            {
                string globalAppKey = GetKey(probe, priority);

                List<ParamMetaSection> sectionsOnGlobalApp;
                if (globalAppMap.TryGetValue(globalAppKey, out sectionsOnGlobalApp))
                {
                    var paramSection = sectionsOnGlobalApp.FirstOrDefault(match => match.Name == sectionName);
                    if (paramSection != null)
                    {
                        foreach (var param in paramSection.Params)
                        {
                            if (!definitions.ContainsKey(param.Name))
                            {
                                definitions[param.Name] = param;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The key scheme must match how each layer was filled: Root uses the empty string, Probe
        /// the probe type Id, GlobalApp the application's native identifier, and ProbeApp type name
        /// and native identifier joined by a tilde, e.g. probe P1 with application A gives "P1~A".
        /// Probe and GlobalApp layers are stored under folder names, so a lookup hits only when a
        /// folder is named exactly like that Id or identifier. Any other priority name throws.
        /// </summary>
        private string GetKey(IProbe probe, ParameterMetaPriority priority)
        {
            switch (priority.Name)
            {
                case ParameterMetaPriorities.RootPriority:
                    return string.Empty;
                case ParameterMetaPriorities.ProbePriority:
                    return probe.TypeInfo.Id;
                case ParameterMetaPriorities.ProbeAppPriority:
                    return string.Format("{0}~{1}", probe.TypeInfo.Name, probe.Application.GetNativeIdentifier());
                case ParameterMetaPriorities.GlobalAppPriority:
                    return probe.Application.GetNativeIdentifier();
            }
            throw new System.InvalidOperationException();
        }

        public void Reload(MetaModeEnum metaMode, IProbe probe)
        {
            // The lower-cased mode name serves both as the file base name and, in the product
            // overlay path, as a folder name.
            string metaModeName = metaMode.ToString().ToLower();

            CacheAsNeeded(_rootPath, metaMode);

            // With no probe only the shared layers are cached; the manager's constructor relies on
            // this to preload each mode.
            if (probe == null) return;

            var meta = ParameterMetaPriorities.ProbeApp;

            var loader = new ParameterMetaLoader();
            var key = GetKey(probe, meta);

            var metaFolderPath = ModeMeta.GetRelativePath(probe, meta);

            AppParamMetaSectionMap map;
            if (!_map.TryGetValue(ParameterMetaPriorities.ProbeApp, out map))
            {
                map = new AppParamMetaSectionMap();
                _map[meta] = map;
            }

            AppParamDefaultValueSectionMap map2;
            if (!_defaultValueMap.TryGetValue(ParameterMetaPriorities.ProbeApp, out map2))
            {
                map2 = new AppParamDefaultValueSectionMap();
                _defaultValueMap[meta] = map2;
            }

            // Files are read from root/probe folder/mode plus .tbl and .ini, the folder coming
            // from ModeMeta for this probe and priority.
            var fileName = Path.Combine(_rootPath, string.Format("{0}/{1}", metaFolderPath, metaModeName));
            using (System.IO.Stream stream = ResourceStream.Read(fileName + this.DefinitionExt))
            {
                var paramList = loader.LoadParamMetas(stream);
                UpdateParameterMetaPriority(paramList, meta);
                // Assigning by key replaces any earlier load for the same probe and application,
                // so repeated Reload calls reread the files instead of accumulating.
                map[key] = paramList;
            }
            using (System.IO.Stream stream = ResourceStream.Read(fileName + this.DefaultExt))
            {
                var paramList = loader.LoadDefaultValues(stream, true);
                map2[key] = paramList;
            }

            var productPriorityPath = ResourceManager.AppSettings("Product-GeneralSpecification", "ProductPriorityPath", string.Empty);
            if (!string.IsNullOrEmpty(productPriorityPath))
            {
                // The product overlay for ProbeApp sits under the product path, then the mode,
                // then the probe folder, and is merged over the files just loaded, replacing
                // same-named entries only.
                productPriorityPath = Path.Combine(ServiceManager.RootPath, productPriorityPath, metaModeName, metaFolderPath);

                if (System.IO.AlsarenDirectory.Exists(productPriorityPath))
                {
                    fileName = Path.Combine(productPriorityPath, string.Format("{0}", metaModeName));
                    MergeMeta(loader, fileName, key, map, map2, meta);
                }
            }
        }

        /// <summary>
        /// Stamps each definition with the layer it was loaded into; every entry in Params must
        /// implement IModeParameterMeta or the cast in the loop throws InvalidCastException.
        /// </summary>
        private void UpdateParameterMetaPriority(List<ParamMetaSection> sections, ParameterMetaPriority priority)
        {
            foreach (var sec in sections)
            {
                foreach (IModeParameterMeta param in sec.Params)
                {
                    param.Priority = priority;
                }
            }
        }

        private void CacheAsNeeded(string rootPath, MetaModeEnum metaMode)
        {
            {
                string modeString = metaMode.ToString().ToLower();

                // An empty or missing root folder leaves every layer uncached, so each later
                // Reload tries again.
                if ((string.IsNullOrEmpty(rootPath) || !AlsarenDirectory.Exists(rootPath)))
                {
                    return;
                }

                // Collects only the layers loaded in this call, so the product overlay below is
                // applied once per layer and never merged a second time on a later call.
                List<ParameterMetaPriority> priorities = new List<ParameterMetaPriority>();

                ParameterMetaPriority prio = ParameterMetaPriorities.GlobalApp;
                if (!_map.ContainsKey(prio))
                {
                    priorities.Add(prio);
                    var loader = new ParameterMetaLoader();
                    var appPath = Path.Combine(rootPath, "applications");

                    var appFolder = new AlsarenDirectoryInfo(appPath);

                    var map = new AppParamMetaSectionMap();
                    var map2 = new AppParamDefaultValueSectionMap();

                    if (AlsarenDirectory.Exists(appPath))
                    {
                        // Each top-level application folder becomes its own key, read from
                        // applications/folder/mode.
                        foreach (var appEntry in appFolder.GetDirectories("*", SearchOption.TopDirectoryOnly))
                        {
                            var key = appEntry.Name;
                            var fileName = Path.Combine(rootPath, string.Format("applications/{0}/{1}", appEntry.Name, modeString));
                            LoadMeta(loader, fileName, key, map, map2, prio);
                        }
                    }

                    // The layer is stored even when the applications folder is absent, so it
                    // counts as cached and is not rescanned.
                    _map[prio] = map;
                    _defaultValueMap[prio] = map2;
                }

                prio = ParameterMetaPriorities.Probe;
                if (!_map.ContainsKey(prio))
                {
                    priorities.Add(prio);
                    var loader = new ParameterMetaLoader();
                    var probePath = Path.Combine(rootPath, "probes");
                    var probeFolder = new AlsarenDirectoryInfo(probePath);

                    var map = new AppParamMetaSectionMap();
                    var map2 = new AppParamDefaultValueSectionMap();

                    if (AlsarenDirectory.Exists(probePath))
                    {
                        foreach (var appEntry in probeFolder.GetDirectories("*", SearchOption.TopDirectoryOnly))
                        {
                            var fileName = Path.Combine(rootPath, string.Format("probes/{0}/{1}", appEntry.Name, modeString));
                            var key = appEntry.Name;
                            LoadMeta(loader, fileName, key, map, map2, prio);
                        }
                    }

                    _map[prio] = map;
                    _defaultValueMap[prio] = map2;
                }

                prio = ParameterMetaPriorities.Root;
                if (!_map.ContainsKey(prio))
                {
                    priorities.Add(prio);
                    var loader = new ParameterMetaLoader();

                    var map = new AppParamMetaSectionMap();
                    var map2 = new AppParamDefaultValueSectionMap();

                    // The Root layer is read straight from root/mode under the empty key that
                    // GetKey returns for Root.
                    var fileName = Path.Combine(rootPath, string.Format("{0}", modeString));
                    string key = string.Empty;
                    LoadMeta(loader, fileName, key, map, map2, prio);
                    _map[prio] = map;
                    _defaultValueMap[prio] = map2;
                }

                var productPriorityPath = ResourceManager.AppSettings("Product-GeneralSpecification", "ProductPriorityPath", string.Empty);
                if (!string.IsNullOrEmpty(productPriorityPath))
                {
                    // The overlay root already includes the mode folder, so product files end up
                    // at product path/mode/applications/folder/mode and so on.
                    productPriorityPath = Path.Combine(ServiceManager.RootPath, productPriorityPath, modeString);
                    UpdateProductPriority(productPriorityPath, metaMode, priorities);
                }
            }
        }

        /// <summary>
        /// Update product's priority metas, Note: only update the existing meta
        /// </summary>
        private void UpdateProductPriority(string productRootPath, MetaModeEnum metaMode, List<ParameterMetaPriority> priorities)
        {
            // Does nothing unless the product folder exists and at least one layer was freshly
            // loaded.
            if (System.IO.AlsarenDirectory.Exists(productRootPath) && priorities != null && priorities.Count > 0)
            {
                string metaModeName = metaMode.ToString().ToLower();

                ParameterMetaPriority prio = ParameterMetaPriorities.GlobalApp;
                if (priorities.Contains(prio))
                {
                    var loader = new ParameterMetaLoader();
                    var appPath = Path.Combine(productRootPath, "applications");

                    var appFolder = new AlsarenDirectoryInfo(appPath);
                    // Direct indexing cannot miss here because every priority in the list was just
                    // stored by CacheAsNeeded.
                    var map = _map[prio];
                    var map2 = _defaultValueMap[prio];
                    if (AlsarenDirectory.Exists(appPath))
                    {
                        foreach (var appEntry in appFolder.GetDirectories("*", SearchOption.TopDirectoryOnly))
                        {
                            var key = appEntry.Name;
                            // The product tree mirrors the base layout, so each application
                            // folder's files are merged onto the key of the same name.
                            var fileName = Path.Combine(productRootPath, string.Format("applications/{0}/{1}", appEntry.Name, metaModeName));
                            MergeMeta(loader, fileName, key, map, map2, prio);
                        }
                    }
                }

                prio = ParameterMetaPriorities.Probe;
                if (priorities.Contains(prio))
                {
                    var loader = new ParameterMetaLoader();
                    var probePath = Path.Combine(productRootPath, "probes");
                    var probeFolder = new AlsarenDirectoryInfo(probePath);

                    var map = _map[prio];
                    var map2 = _defaultValueMap[prio];
                    if (AlsarenDirectory.Exists(probePath))
                    {
                        foreach (var appEntry in probeFolder.GetDirectories("*", SearchOption.TopDirectoryOnly))
                        {
                            var fileName = Path.Combine(productRootPath, string.Format("probes/{0}/{1}", appEntry.Name, metaModeName));
                            var key = appEntry.Name;
                            MergeMeta(loader, fileName, key, map, map2, prio);
                        }
                    }
                }

                prio = ParameterMetaPriorities.Root;
                if (priorities.Contains(prio))
                {
                    var loader = new ParameterMetaLoader();

                    var map = _map[prio];
                    var map2 = _defaultValueMap[prio];

                    var fileName = Path.Combine(productRootPath, string.Format("{0}", metaModeName));
                    string key = string.Empty;
                    MergeMeta(loader, fileName, key, map, map2, prio);
                }
            }
        }

        /// <summary>
        /// Replaces the key's definitions and defaults with the files' contents and stamps the
        /// definitions with priority p. Unlike MergeMeta, it stores whatever the loader returns,
        /// even an empty list.
        /// </summary>
        private void LoadMeta(ParameterMetaLoader loader, string fileName, string key, AppParamMetaSectionMap map, AppParamDefaultValueSectionMap map2, ParameterMetaPriority p)
        {
            using (System.IO.Stream stream = ResourceStream.Read(fileName + this.DefinitionExt))
            {
                var paramList = loader.LoadParamMetas(stream);
                map[key] = paramList;
            }
            UpdateParameterMetaPriority(map[key], p);
            using (System.IO.Stream stream = ResourceStream.Read(fileName + this.DefaultExt))
            {
                var paramList = loader.LoadDefaultValues(stream, true);
                map2[key] = paramList;
            }
        }

        /// <summary>
        /// Overlays one file pair onto an existing layer: a null or empty load leaves the current
        /// entries untouched, otherwise the loaded sections are merged in and win over same-named
        /// entries. Overlay definitions get the priority of the layer they join.
        /// </summary>
        private void MergeMeta(ParameterMetaLoader loader, string fileName, string key, AppParamMetaSectionMap map, AppParamDefaultValueSectionMap map2, ParameterMetaPriority p)
        {
            using (System.IO.Stream stream = ResourceStream.Read(fileName + this.DefinitionExt))
            {
                var paramList = loader.LoadParamMetas(stream);
                if (paramList != null && paramList.Count > 0)
                {
                    UpdateParameterMetaPriority(paramList, p);

                    List<ParamMetaSection> currentList;
                    // A missing key leaves currentList null, which the merge turns into a fresh
                    // list.
                    map.TryGetValue(key, out currentList);
                    Logger.ForceWriteLineIf(DebugLoadBehaviour, "Redefined meta on priority:{0} from file:{1} .", p, fileName);
                    map[key] = MergeMetaSections(currentList, paramList);
                }
            }

            using (System.IO.Stream stream = ResourceStream.Read(fileName + this.DefaultExt))
            {
                var kv = loader.LoadDefaultValues(stream, true);
                if (kv != null && kv.Count > 0)
                {
                    List<ParamDefaultValueSection> currentList;
                    map2.TryGetValue(key, out currentList);
                    Logger.ForceWriteLineIf(DebugLoadBehaviour, "Redefined default values on priority:{0} from file:{1} .", p, fileName);
                    map2[key] = MergeDefaultValueSections(currentList, kv);
                }
            }
        }

        /// <summary>
        /// Mutates and returns source itself when it is not null. New sections are appended whole;
        /// inside an existing section a same-named parameter is removed and the overlay one
        /// appended, so a replaced parameter moves to the end. Example: section [A, B, C] merged
        /// with [B2] named B becomes [A, C, B2].
        /// </summary>
        private List<ParamMetaSection> MergeMetaSections(List<ParamMetaSection> source, List<ParamMetaSection> addtional)
        {
            List<ParamMetaSection> targetResult = source ?? new List<ParamMetaSection>();

            if (addtional != null && addtional.Count > 0)
            {
                foreach (var addtionalSection in addtional)
                {
                    var targetSection = targetResult.FirstOrDefault(x => x.Name == addtionalSection.Name);
                    if (targetSection == null)
                    {
                        targetResult.Add(addtionalSection);
                        foreach (var paramD in addtionalSection.Params)
                        {
                            Logger.ForceWriteLineIf(DebugLoadBehaviour, "\t\t Redefined_1:{0}", paramD);
                        }
                    }
                    else
                    {
                        foreach (var addtionalMeta in addtionalSection.Params)
                        {
                            string original = string.Empty;
                            int index = targetSection.Params.FindIndex(param => param.Name == addtionalMeta.Name);
                            if (index >= 0)
                            {
                                original = targetSection.Params[index]?.ToString();
                                targetSection.Params.RemoveAt(index);
                            }

                            targetSection.Params.Add(addtionalMeta);

                            string redefined = addtionalMeta?.ToString();
                            // The change is logged only when the text forms differ; for a
                            // StringMeta that is just its name, so redefining one under the same
                            // name logs nothing.
                            if (!string.Equals(original, redefined))
                            {
                                Logger.ForceWriteLineIf(DebugLoadBehaviour, "\t\t Redefined_2:{0}", addtionalMeta);
                            }
                        }
                    }
                }
            }

            return targetResult;
        }

        /// <summary>
        /// Same in-place merge as MergeMetaSections, applied to key/value pairs; a replaced pair
        /// moves to the end of its section and is logged only when its value string changes.
        /// </summary>
        private List<ParamDefaultValueSection> MergeDefaultValueSections(List<ParamDefaultValueSection> source, List<ParamDefaultValueSection> addtional)
        {
            List<ParamDefaultValueSection> targetResult = source ?? new List<ParamDefaultValueSection>();

            if (addtional != null && addtional.Count > 0)
            {
                foreach (var addtionalSection in addtional)
                {
                    var targetSection = targetResult.FirstOrDefault(x => x.Name == addtionalSection.Name);
                    if (targetSection == null)
                    {
                        targetResult.Add(addtionalSection);
                        foreach (var paramD in addtionalSection.Parameters)
                        {
                            Logger.ForceWriteLineIf(DebugLoadBehaviour, "\t\t Redefined_1:{0}={1}", paramD.Key, paramD.Value);
                        }
                    }
                    else
                    {
                        foreach (var addtionalMeta in addtionalSection.Parameters)
                        {
                            var index = targetSection.Parameters.FindIndex(pair => pair.Key == addtionalMeta.Key);
                            string original = string.Empty;
                            if (index >= 0)
                            {
                                original = targetSection.Parameters[index].Value;
                                targetSection.Parameters.RemoveAt(index);
                            }

                            targetSection.Parameters.Add(addtionalMeta);
                            if (!string.Equals(original, addtionalMeta.Value))
                            {
                                Logger.ForceWriteLineIf(DebugLoadBehaviour, "\t\t Redefined_2:{0}={1}", addtionalMeta.Key, addtionalMeta.Value);
                            }
                        }
                    }
                }
            }

            return targetResult;
        }
    }

    /// <summary>
    /// Lookup key to definition sections for one priority layer.
    /// </summary>
    internal class AppParamMetaSectionMap : Dictionary<string, List<ParamMetaSection>>
    {
    }

    /// <summary>
    /// Lookup key to default-value sections for one priority layer.
    /// </summary>
    internal class AppParamDefaultValueSectionMap : Dictionary<string, List<ParamDefaultValueSection>>
    {
    }

    /// <summary>
    /// Treats two metas as equal when their names match, with hash codes taken from the name to
    /// stay consistent with that.
    /// </summary>
    internal class MetaNameComparer : IEqualityComparer<ParameterMeta>
    {
        public bool Equals(ParameterMeta x, ParameterMeta y)
        {
            return x.Name == y.Name;
        }

        public int GetHashCode(ParameterMeta obj)
        {
            return obj.Name.GetHashCode();
        }
    }
}
