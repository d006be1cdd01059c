using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Alsaren.Infrastructure;
using Alsaren.Services.ServiceManagerImpl;
using Alsaren.Tests.Foundation;

namespace Alsaren.Tests.Models
{
    /// <summary>
    /// A fresh root folder and ini settings (section/key values) for one test, set the way the
    /// host sets them at start.
    /// </summary>
    internal sealed class ModelSettings : IResourceManager, IDisposable
    {
        private readonly Dictionary<string, Dictionary<string, string>> _sections = new Dictionary<string, Dictionary<string, string>>();

        public ModelSettings()
        {
            FoundationSetup.Run();
            Root = Path.Combine(Path.GetTempPath(), "alsaren-models-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Root);
            ServiceManager.AssignRootPath(Root);
            ResourceManager.Initialize(this);
            ServiceManager.SetServiceManager(Services);
        }

        /// <summary>
        /// The service registry the start installs.
        /// </summary>
        public ServiceManagerImpl Services { get; } = new ServiceManagerImpl();

        public string Root { get; }

        public string Write(string relativePath, string text)
        {
            var path = Path.Combine(Root, relativePath);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
            return path;
        }

        public ModelSettings Set(string section, string key, string value)
        {
            if (!_sections.ContainsKey(section)) _sections[section] = new Dictionary<string, string>();
            _sections[section][key] = value;
            return this;
        }

        public void Dispose()
        {
            Directory.Delete(Root, true);
        }

        public string AppSettings(string key, string defaultValue) => defaultValue;

        public string AppSettings(string section, string key, string defaultValue) => GetValue(section, key, defaultValue);

        public T GetValueAfterHardwareDetected<T>(string section, string key, T defaultValue) => GetValue(section, key, defaultValue);

        public T GetValue<T>(string section, string key, T defaultValue)
        {
            Dictionary<string, string> values;
            string value;
            if (_sections.TryGetValue(section, out values) && values.TryGetValue(key, out value))
                return (T)Convert.ChangeType(value, typeof(T));
            return defaultValue;
        }

        public IList<KeyValuePair<string, string>> AppSetting(string section)
        {
            Dictionary<string, string> values;
            return _sections.TryGetValue(section, out values) ? values.ToList() : new List<KeyValuePair<string, string>>();
        }

        public void UpdateDefaultValue(string section, string key, string value) => Set(section, key, value);
    }
}
