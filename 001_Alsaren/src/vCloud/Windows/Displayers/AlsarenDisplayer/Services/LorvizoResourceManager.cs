/*
 * Holds default settings read from every .ini file in the display's Setup folder, keyed by section
 * and then by key. It answers typed or string lookups, returning the caller's default when a
 * section or key is absent. Loading happens once in the constructor, and AddSections and
 * UpdateDefaultValue can add or change entries later. A file that fails to parse is logged and
 * skipped, and a section already loaded keeps the first copy read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Models;
using Alsaren.Models.Base.ParamMetas;
using Logger = Alsaren.Infrastructure.Logger;

namespace vCloud.Windows.Displayers.AlsarenDisplayer.Services
{
    public class LorvizoResourceManager : IResourceManager
    {
        private readonly string _rootPath;

        private const string SetupResourceFolder = @"Displayers\AlsarenDisplay\Setup";

        private const string Extension = ".ini";

        private readonly Dictionary<string, Dictionary<string, string>> _sections = new Dictionary<string, Dictionary<string, string>>();

        private static readonly List<KeyValuePair<string, string>> EmptyList = new List<KeyValuePair<string, string>>();

        public LorvizoResourceManager()
        {
            // GetCallingAssembly is the assembly whose code ran this constructor, so the Setup
            // folder is resolved relative to that assembly's location.
            _rootPath = Path.GetDirectoryName(Assembly.GetCallingAssembly().Location);
            using (new Performance("Initialize resource manager"))
            {
                InitializeAppSettings();
            }

        }

        private void InitializeAppSettings()
        {
            // load all default value files in default resource folder.
            var di = new DirectoryInfo(Path.Combine(_rootPath, SetupResourceFolder));
            ParameterMetaLoader loader = new ParameterMetaLoader();
            // GetFiles throws if the Setup folder is missing, and since only the work for each
            // file is inside the try, that exception leaves the constructor.
            foreach (var file in di.GetFiles())
            {
                try
                {
                    // The comparison is case-sensitive, so a file ending in ".INI" is skipped.
                    if (file.Extension != Extension) continue;
                    using (var input = new FileStream(file.FullName, FileMode.Open, FileAccess.Read))
                    {
                        var sections = loader.LoadDefaultValues(input);
                        AddSections(sections, true);
                    }
                }
                catch (Exception ex)
                {
                    Logger.WriteLineError(@"Failed to parse file {0}. Ex:{1}", file.FullName, ex);
                }
            }
        }

        /// <summary>
        /// With ignoreSame true, a section already present keeps its values and the duplicate is
        /// logged. With false, its parameters are merged in, new values overwriting old ones key by
        /// key. ToDictionary throws on a key repeated within one section; during startup that is
        /// caught per file, so sections of that file added earlier stay and the later ones are
        /// lost.
        /// </summary>
        public void AddSections(List<ParamDefaultValueSection> sections, bool ignoreSame = true)
        {
            foreach (var section in sections)
            {
                Dictionary<string, string> existItem;
                if (_sections.TryGetValue(section.Name, out existItem))
                {
                    if (ignoreSame)
                    {
                        Logger.WriteLineError(@"Duplicated section {0} already exist, ignored", section.Name);
                    }
                    else
                    {
                        foreach (var p in section.Parameters)
                        {
                            existItem[p.Key] = p.Value;
                        }
                    }
                }
                else
                {
                    var sectionDict = section.Parameters.ToDictionary(x => x.Key, x => x.Value);
                    _sections[section.Name] = sectionDict;
                }
            }
        }

        /// <summary>
        /// This two-argument overload reads the global ServiceManager settings, not the loaded ini
        /// sections.
        /// </summary>
        public string AppSettings(string key, string defaultValue)
        {
            return ServiceManager.AppSettings(key, defaultValue);
        }

        // No hardware is detected here, so the value is read as it stands.
        public T GetValueAfterHardwareDetected<T>(string section, string key, T defaultValue) => GetValue(section, key, defaultValue);

        /// <summary>
        /// A missing section or key returns defaultValue. Strings come back as stored. Other types
        /// go through Convert.ChangeType, which uses the current culture for numbers and accepts
        /// "True" and "False" for bool. A failed conversion is logged and returns the default, so a
        /// stored "abc" with an int default of 5 gives 5.
        /// </summary>
        public T GetValue<T>(string section, string key, T defaultValue)
        {
            Dictionary<string, string> defaultSection = null;
            string value = string.Empty;

            if (_sections.TryGetValue(section, out defaultSection) && defaultSection.TryGetValue(key, out value))
            {
                if (typeof(T) == typeof(string)) // for string, return directly since this is most common case
                    return (T)(object)value;
                if (typeof(T) == typeof(bool) && (value == "0" || value == "1")) // vIUS uses 0 and 1 for boolean in ini file, which can not be parsed by bool.parse directly.
                    return (T)(object)(value != "0");

                try
                {
                    return (T)Convert.ChangeType(value, typeof(T));
                }
                catch
                {
                    Logger.WriteLineError(@"Failed to convert value. {0}:{1}->value:{2}, default:{3}", section, key, value, defaultValue);
                    return defaultValue;
                }
            }
            return defaultValue;
        }

        /// <summary>
        /// String lookup without conversion: the stored text, or defaultValue when the section or
        /// key is missing.
        /// </summary>
        public string AppSettings(string section, string key, string defaultValue)
        {
            Dictionary<string, string> defaultSection = null;
            string value = string.Empty;

            if (!_sections.TryGetValue(section, out defaultSection) || !defaultSection.TryGetValue(key, out value))
            {
                value = defaultValue;
            }
            return value;
        }

        /// <summary>
        /// A known section comes back as a new list of its pairs, so later changes to the section
        /// do not show in it; an unknown section returns the static EmptyList instance.
        /// </summary>
        public IList<KeyValuePair<string, string>> AppSetting(string section)
        {
            Dictionary<string, string> defaultSection = null;
            var matchedSection = EmptyList;

            if (!_sections.TryGetValue(section, out defaultSection))
            {
                matchedSection = EmptyList;
            }
            else
            {
                matchedSection = (from kv in defaultSection select kv).ToList();
            }

            return matchedSection;
        }


        /// <summary>
        /// Creates the section if it is absent, then sets the key, always replacing an existing
        /// value, unlike AddSections with ignoreSame.
        /// </summary>
        public void UpdateDefaultValue(string section, string key, string value)
        {
            Dictionary<string, string> dict;
            if (!_sections.TryGetValue(section, out dict))
            {
                dict = new Dictionary<string, string>();
                _sections[section] = dict;
            }
            dict[key] = value;
        }
    }
}
