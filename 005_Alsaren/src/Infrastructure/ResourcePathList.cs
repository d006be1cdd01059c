/*
 * Builds a set of resource folders, one per priority level, from a map of priority to folder name,
 * and picks the folder that writes should go to. The constructor resolves each entry against the
 * root returned for its priority. It drops priorities above the current ceiling and entries that
 * resolve to an empty path, then records the kept priorities in ascending order. The indexer and
 * enumerator read the resulting dictionary, and SaveToPath points at the highest allowed priority.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Interfaces;
using System.IO;

namespace Alsaren.Infrastructure
{
    public class ResourcePathList:IResourcePathList
    {
        /// <summary>
        /// Holds at most one resolved path per priority; an entry is absent when its root was
        /// missing, its folder name was empty, or resolving it threw.
        /// </summary>
        private Dictionary<ResourceDefPriorityEnum, ResourcePath> _pathList;

        private NotificationList<ResourceDefPriorityEnum> _priorities;
        public IReadableList<ResourceDefPriorityEnum> Priorities 
        {
            get { return _priorities; }
        }

        public ResourcePath SaveToPath { get; set; }

        /// <summary>
        /// False unless the system setting service exists and its ParamsPresetMode parameter is
        /// true; it caps which priorities the constructor keeps.
        /// </summary>
        public bool PresetMode { get; private set; }

        /// <summary>
        /// Returns an empty string, not null, for a priority with no resolved path, so SaveToPath
        /// can end up holding an empty path.
        /// </summary>
        public string this[ResourceDefPriorityEnum priority]
        {
            get 
            {
                ResourcePath path;
                if (_pathList.TryGetValue(priority, out path))
                {
                    return path.Path;
                }              
                return String.Empty;
            }
        }

        public ResourcePathList(Dictionary<ResourceDefPriorityEnum, String> folderNames, 
            Boolean packageSpecifiedUserdefinedSupport = true  //as default, search from package specified userdefined folder.
            )
        {
            var systemSettingService = ServiceManager.Instance.GetService<ISystemSettingValues>();
            if (systemSettingService != null)
            {
                PresetMode = systemSettingService.GetParameterValue<Boolean>("ParamsPresetMode", false);
            }

            // The skip test below compares enum values, so it relies on higher priorities having
            // larger values; in preset mode UserDefined and anything else above PackageDefault is
            // dropped.
            ResourceDefPriorityEnum biggestPriority = PresetMode ?
                ResourceDefPriorityEnum.PackageDefault : ResourceDefPriorityEnum.UserDefined;

            _pathList = new Dictionary<ResourceDefPriorityEnum, ResourcePath>();
            _priorities = new NotificationList<ResourceDefPriorityEnum>();
            if (folderNames != null)
            {
                foreach (var item in folderNames) 
                {
                    ResourceDefPriorityEnum priority = item.Key;
                    String folderName = item.Value;
                    try
                    {
                        if (priority > biggestPriority)
                        {
                            continue;
                        }
                                            
                        // Any exception here, for instance FactoryDefaultPath throwing when its
                        // folder is missing, is caught below, so only this entry is lost.
                        string rootPath = GetResourcePath(priority);
                        string combinedPath = CombinePathEx(rootPath, folderName);
                        if (priority == ResourceDefPriorityEnum.UserDefined)
                        {
                            // The user folder is combined without the existence check that
                            // CombinePathEx makes, so it is kept even when the folder does not
                            // exist yet. With PackageSpecifiedFolder set to P1 and folder name
                            // Presets, the result is root/P1/Presets.
                            combinedPath = Path.Combine(rootPath, folderName);
                            if (packageSpecifiedUserdefinedSupport)
                            {
                                String packageSpecifiedFolder = ResourceManager.GetValue<String>("PathManager", "PackageSpecifiedFolder", String.Empty);
                                if (!String.IsNullOrEmpty(packageSpecifiedFolder))
                                {
                                    combinedPath = Path.Combine(rootPath, packageSpecifiedFolder, folderName);
                                }
                            }
                        }

                        if (!String.IsNullOrEmpty(combinedPath))
                        {
                            _pathList[priority] = new ResourcePath(priority, combinedPath);
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.WriteLineError("Failed to combine path {0},{1}.ex:{2}", priority, folderName, ex);
                    }
                }
            }

            // Sorted ascending by enum value, independent of the dictionary's own order.
            _priorities.AddRange(from x in _pathList.Keys
                                 orderby x
                                 select x);

            // In preset mode with no usable PackageDefault folder, saves fall back to
            // FactoryDefault; if that is absent too, SaveToPath gets an empty path.
            if (biggestPriority == ResourceDefPriorityEnum.PackageDefault && !_pathList.ContainsKey(biggestPriority))
            {
                biggestPriority = ResourceDefPriorityEnum.FactoryDefault;
            }

            SaveToPath = new ResourcePath(biggestPriority, this[biggestPriority]);
        }  

        /// <summary>
        /// Returns empty when either part is empty or the root directory does not exist, and the
        /// constructor then stores no path for that entry.
        /// </summary>
        private static String CombinePathEx(String rootPath, String subPath)
        {
            String result = String.Empty;
            if (!String.IsNullOrEmpty(rootPath)
                && AlsarenDirectory.Exists(rootPath)
                && !String.IsNullOrEmpty(subPath))
            {
                result = Path.Combine(rootPath, subPath);
            }

            return result;
        }

        /// <summary>
        /// Yields paths in dictionary order; callers that need priority order should walk
        /// Priorities and use the indexer.
        /// </summary>
        public IEnumerator<ResourcePath> GetEnumerator()
        {
            return _pathList.Values.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }


        /// <summary>
        /// A priority without a case gets an empty root, so CombinePathEx returns empty and the
        /// entry is skipped. The FactoryDefault property throws when its folder is missing.
        /// </summary>
        private static String GetResourcePath(ResourceDefPriorityEnum priority)
        {
            switch (priority)
            {
                case ResourceDefPriorityEnum.Root:
                    return ServiceManager.RootPath;

                case ResourceDefPriorityEnum.FactoryDefault:
                    return ServiceManager.FactoryDefaultPath;

                case ResourceDefPriorityEnum.PackageDefault:
                    return ServiceManager.PackageDefaultPath;

                case ResourceDefPriorityEnum.OemDefault:
                    return ServiceManager.ProductDefaultPath;

                case ResourceDefPriorityEnum.UserDefined:
                    return ServiceManager.UserDefinedPath;

                default:
                    return String.Empty;
            }
        }
    }
}
