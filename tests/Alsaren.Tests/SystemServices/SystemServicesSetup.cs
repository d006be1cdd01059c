using System;
using System.Collections.Generic;
using System.IO;
using Alsaren.Infrastructure;
using Alsaren.Tests.Foundation;

namespace Alsaren.Tests.SystemServices
{
    /// <summary>
    /// A workstation root in the temp folder with its settings held in a table (section/key), as
    /// the services read them through ResourceManager. FactoryDebug/ReadDongle keeps its default.
    /// </summary>
    internal sealed class Workstation : IDisposable
    {
        public Workstation()
        {
            FoundationSetup.Run();
            Root = Path.Combine(Path.GetTempPath(), "alsaren-sys-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Root);
            Settings = new SettingTable();
            Settings.UpdateDefaultValue("PathManager", "UserdefinedFolder", "Userdefined");
            ServiceManager.AssignRootPath(Root);
            ResourceManager.Initialize(Settings);
        }

        public string Root { get; private set; }

        public SettingTable Settings { get; private set; }

        public void Dispose()
        {
            Directory.Delete(Root, true);
        }

        public class SettingTable : IResourceManager
        {
            private readonly Dictionary<string, List<KeyValuePair<string, string>>> _sections = new Dictionary<string, List<KeyValuePair<string, string>>>();

            public string AppSettings(string key, string defaultValue) => defaultValue;

            public T GetValueAfterHardwareDetected<T>(string section, string key, T defaultValue) => GetValue(section, key, defaultValue);

            public T GetValue<T>(string section, string key, T defaultValue)
            {
                string value = AppSettings(section, key, null);
                return value == null ? defaultValue : (T)Convert.ChangeType(value, typeof(T));
            }

            public string AppSettings(string section, string key, string defaultValue)
            {
                foreach (var entry in AppSetting(section))
                {
                    if (entry.Key == key)
                    {
                        return entry.Value;
                    }
                }
                return defaultValue;
            }

            public IList<KeyValuePair<string, string>> AppSetting(string section)
            {
                List<KeyValuePair<string, string>> entries;
                return _sections.TryGetValue(section, out entries) ? entries : new List<KeyValuePair<string, string>>();
            }

            public void UpdateDefaultValue(string section, string key, string value)
            {
                List<KeyValuePair<string, string>> entries;
                if (!_sections.TryGetValue(section, out entries))
                {
                    _sections[section] = entries = new List<KeyValuePair<string, string>>();
                }
                entries.RemoveAll(x => x.Key == key);
                entries.Add(new KeyValuePair<string, string>(key, value));
            }
        }
    }
}
