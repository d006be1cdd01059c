/*
 * Keeps per-monitor backlight values, each a default and a current level, in memory keyed by
 * section name, and persists them to an INI-style file. The single Instance loads during type
 * initialization from the path configured under PathManager/BacklightInfo. It seeds the two
 * monitor keys from product settings, then overlays whatever the file holds. Callers read through
 * the indexer or the two shortcut properties, change the returned objects, then call Save to
 * rewrite the file. HormReloadParam rebuilds the dictionary from disk, dropping any in-memory
 * changes that were not saved.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Alsaren.Infrastructure;
using Alsaren.Models.Base.ParamMetas;
using Alsaren.Services.StorageVolumeService.Devices;

namespace Alsaren.Services.StorageVolumeService.Utilities
{
	public class MonitorBacklightHelper
    {
        public const string PrimaryMonitorKey = "PrimaryMonitor";
        public const string SecondaryMonitorKey = "SecondaryMonitor";

        #region Singleton

        /// <summary>
        /// HormReloadParam replaces this dictionary wholesale, so callers should not hold on to the
        /// dictionary itself. Entries for PrimaryMonitor and SecondaryMonitor are always present
        /// after a load.
        /// </summary>
        private Dictionary<string, MonitorBackLightValue> _monitorBackLightValues;
        private readonly string _backlightInfoFilePath;
        public static readonly MonitorBacklightHelper Instance = new MonitorBacklightHelper();

        #endregion

        public MonitorBackLightValue PrimaryMonitorBacklight
        {
            get { return this[PrimaryMonitorKey]; }
        }

        public MonitorBackLightValue SecondaryMonitorBacklight
        {
            get { return this[SecondaryMonitorKey]; }
        }

        /// <summary>
        /// Lookup uses the dictionary's default case-sensitive comparer. An unknown key yields
        /// MonitorBackLightValue.Empty instead of throwing.
        /// </summary>
        public MonitorBackLightValue this[string key]
        {
            get
            {
                MonitorBackLightValue value;
                if (_monitorBackLightValues.TryGetValue(key, out value))
                {
                    return value;
                }
                return MonitorBackLightValue.Empty;
            }
        }

    	/// <summary>
    	/// Set true only when the file was found and its sections parsed to a non-null list, even
    	/// an empty one. Only the constructor sets it false, so a later reload that fails leaves it
    	/// as it was.
    	/// </summary>
    	public bool HasValue
    	{
			get; 
			private set; }

        private MonitorBacklightHelper()
        {
            HasValue = false;
            _backlightInfoFilePath = ResourceManager.GetValue("PathManager", "BacklightInfo", @"d:\BacklightInfo.ini");
            _monitorBackLightValues = LoadBackLightValues(_backlightInfoFilePath);
        }

        private Dictionary<string, MonitorBackLightValue> LoadBackLightValues(string file)
        {
            var result = new Dictionary<string, MonitorBackLightValue>();
            // Both settings fall back to 75 when absent. With no file, for example, the primary
            // entry starts with default 75 and current 75.
            var mainMonitorDefaultValue = ResourceManager.GetValue<int>("Product-GeneralSpecification", "MainMonitorBacklight", 75);
            var touchMonitorDefaultValue = ResourceManager.GetValue<int>("Product-GeneralSpecification", "TouchMonitorBacklight", 75);
            result.Add(PrimaryMonitorKey, new MonitorBackLightValue(mainMonitorDefaultValue, mainMonitorDefaultValue));
            result.Add(SecondaryMonitorKey, new MonitorBackLightValue(touchMonitorDefaultValue, touchMonitorDefaultValue));

            if (!string.IsNullOrEmpty(file) && File.Exists(file))
            {
               
                try
                {
                    using (var stream = new FileStream(file, FileMode.Open))
                    {
                        var loader = new ParameterMetaLoader();
                        var sections = loader.LoadDefaultValues(stream);
                        if (sections != null)
                        {
                            foreach (var section in sections)
                            {
                                if (section != null)
                                {
                                    try
                                    {
                                        MonitorBackLightValue mbs;
                                        // A section whose name matches an existing key updates
                                        // that entry in place. Any other name, including a
                                        // differently cased key, adds a new entry. A section that
                                        // throws is logged and skipped, so the rest still load.
                                        if (result.TryGetValue(section.Name, out mbs))
                                        {
                                            mbs.Update(section);
                                        }
                                        else
                                        {
                                            result.Add(section.Name, new MonitorBackLightValue(section));
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        Logger.WriteLineError("Failed parse BackLightValue {0}. Ex:{1}", section.Name, ex.Message);
                                    }
                                }
                            }
                            HasValue = true;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.WriteLineError("Failed to parse BackLightValues file {0}. Ex:{1}", file, ex.Message);
                }

            	// Runs after both successful and failed parsing, logging whatever ended up in the
            	// dictionary, seeded defaults included.
            	Logger.ForceWriteLine("Load BackLightValues from file:{0}", file);
                foreach (var value in result)
                {
                    Logger.ForceWriteLine("\t {0},DefaultBackLight:{1},CurrentBackLight:{2}",value.Key,value.Value.DefaultValue,value.Value.CurrentValue);
                }
            }
            else
            {
                Logger.WriteLineError("BackLightValues file:{0} not found!", file);
            }
            return result;
        }

        /// <summary>
        /// Rewrites the whole file from every dictionary entry, including sections that came only
        /// from the file. FileMode.Create truncates older content, and WriteThrough asks the OS to
        /// write through its cache. Errors are logged, not thrown, so a caller cannot tell whether
        /// saving succeeded.
        /// </summary>
        public void Save()
        {
            var path = _backlightInfoFilePath;
            try
            {
                var sections = new List<ParamDefaultValueSection>();
                foreach (var keyValuePair in _monitorBackLightValues)
                {
                    var backLightSection = keyValuePair.Value.ToSection(keyValuePair.Key);
                    sections.Add(backLightSection);
                }
                using (
                    var stream = new FileStream(path, FileMode.Create, FileAccess.ReadWrite,
                        FileShare.ReadWrite, 65536,
                        FileOptions.WriteThrough))
                {
                    WriteToStream(sections, stream);
                }

            }
            catch (Exception ex)
            {
                Logger.WriteLineError("Failed to save backlight values to file:{0} .ex:{1}", path, ex);
            }

        }

        /// <summary>
        /// Emits each section as a "[Name]" line, then one indented "key = value" line per
        /// parameter, then a spacer line. Disposing the StreamWriter also closes the underlying
        /// stream.
        /// </summary>
        private void WriteToStream(List<ParamDefaultValueSection> sections, Stream stream)
        {
            using (var writer = new StreamWriter(stream))
            {
                foreach (var paramSection in sections)
                {
                    writer.WriteLine(@"[{0}]", paramSection.Name);
                    foreach (var value in paramSection.Parameters)
                    {
                        writer.WriteLine(@"  {0} = {1}", value.Key, value.Value);
                    }
                    writer.WriteLine(@"  ");
                }
            }
        }
        //update param if replace
        public void HormReloadParam()
        {
            _monitorBackLightValues =LoadBackLightValues(_backlightInfoFilePath);
        }
    }
}
