/*
 * Loads the probe types and builds the application categories of each supported probe, caching
 * them in ProbeAppCategories by probe name. Deleting an application, checking a category and
 * searching names all read that cache rather than the files, so they see only what the last Load
 * put there. Categories come from the highest-priority "{probe}.xml" that loads, or else from the
 * system root categories the probe names. User-defined folders are read separately and never enter
 * the cache.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Alsaren.Infrastructure;
using Alsaren.Models.Base.Utilities;

namespace Alsaren.Models.Base.ProbeAndApplications
{
    /// <summary>
    /// The probe and application presets DefaultProbeApplicationConfigurationProvider hands out:
    /// one "{probe}.xml" per probe in the Probe&amp;Apps folders (the highest priority that holds
    /// it wins), else the categories of predefinedApplications.xml that the probe's definition
    /// names.
    /// </summary>
    public class DefaultProbeApplicationConfiguration : ProbeApplicationConfiguration
    {
        public override void Load()
        {
            SetNoProbeConfig();
            ProbeTypeInfos = LoadAvailableProbeInfos().ToList();
            AvailableProbeTypeInfos = LoadSuportProbeInfos();
            // Cleared before the loop so a probe dropped since the last Load leaves no categories
            // behind.
            ProbeAppCategories.Clear();
            foreach (var probeTypeInfo in AvailableProbeTypeInfos)
            {
                // Reset to empty on every load; nothing in this class fills it.
                probeTypeInfo.ApplicationInfos = new Dictionary<string, ApplicationInfo>();
                probeTypeInfo.CategoryInfos = UpdateProbeCategories(probeTypeInfo).ToList();
                ProbeAppCategories[probeTypeInfo.Name] = probeTypeInfo.CategoryInfos;
            }
        }

        public override Dictionary<string, List<ApplicationCategoryInfo>> GetUserdefinedProbeAppCategoriesFromFolder(string folder)
        {
            var result = new Dictionary<string, List<ApplicationCategoryInfo>>();
            // A null, empty or missing folder yields an empty dictionary rather than an error.
            if (string.IsNullOrEmpty(folder) || !AlsarenDirectory.Exists(folder))
                return result;
            foreach (var file in AlsarenDirectory.GetFiles(folder, "*.xml", SearchOption.TopDirectoryOnly))
            {
                // Keyed by file name without extension, e.g. "C5.xml" becomes "C5"; a file that
                // loads as null is skipped.
                var categories = Load<List<ApplicationCategoryInfo>>(file);
                if (categories != null)
                {
                    result[Path.GetFileNameWithoutExtension(file)] = categories;
                }
            }
            return result;
        }

        protected override string GetProbeAppFileName(ResourceDefPriorityEnum priority, string probeName)
        {
            // The priority is ignored: every folder uses the same file name, so priority only
            // decides which folder wins in UpdateProbeCategories.
            return probeName + ".xml";
        }

        protected override void SaveApplicationsImpl(string filePath, List<ApplicationCategoryInfo> categories)
        {
            Save(filePath, categories);
        }

        public override void DeleteApplication(string probeName, ApplicationInfo app)
        {
            List<ApplicationCategoryInfo> categories;
            if (!ProbeAppCategories.TryGetValue(probeName, out categories))
                return;
            foreach (var category in categories)
            {
                // Removes by Id from every category of the probe; these are the cached lists, so
                // the cache and the saved file match. An unknown probe changes nothing and saves
                // nothing.
                category.Applications.RemoveAll(x => x.Id == app.Id);
            }
            SaveApplications(probeName, categories);
        }

        public override bool CheckCategoryAvailable(string categoryId)
        {
            return ProbeAppCategories.Values.Any(list => list.Any(x => x.Id == categoryId));
        }

        public override IList<string> GetAppNameByLocalLanguage(string keywords)
        {
            // A null keyword becomes empty, which every name contains; the match ignores case, so
            // "card" finds "Cardiac", but Distinct compares case-sensitively, so "Cardiac" and
            // "cardiac" both stay.
            return ProbeAppCategories.Values.SelectMany(list => list)
                .SelectMany(x => x.Applications)
                .Where(x => x.Name != null && x.Name.IndexOf(keywords ?? string.Empty, StringComparison.OrdinalIgnoreCase) >= 0)
                .Select(x => x.Name).Distinct().ToList();
        }

        protected override IList<ApplicationCategoryInfo> UpdateProbeCategories(ProbeTypeInfo probeTypeInfo)
        {
            // Highest priority first; the first file that exists and loads wins, and
            // lower-priority folders are not read.
            foreach (var path in PathList.OrderByDescending(x => x.Priority))
            {
                var fileName = Path.Combine(path.Path, GetProbeAppFileName(path.Priority, probeTypeInfo.Name));
                if (!AlsarenFile.Exists(fileName))
                    continue;
                var categories = Load<List<ApplicationCategoryInfo>>(fileName);
                if (categories != null)
                {
                    foreach (var application in categories.SelectMany(x => x.Applications))
                    {
                        // Each application is stamped with the priority of the folder it came from
                        // and the probe it belongs to.
                        application.Priority = path.Priority;
                        application.ProbeName = probeTypeInfo.Name;
                    }
                    return categories;
                }
            }

            // The fallback: the probe's ApplicationCategories tokens, with null treated as empty,
            // select system root categories by Id, and each match is handed out as its Clone().
            var ids = TokenHelper.FromString(probeTypeInfo.ApplicationCategories ?? string.Empty);
            return GetSystemRootCategories().Where(x => ids.Contains(x.Id)).Select(x => x.Clone()).ToList();
        }
    }
}
