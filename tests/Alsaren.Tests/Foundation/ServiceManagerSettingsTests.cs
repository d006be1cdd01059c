using System;
using System.Collections.Generic;
using System.IO;
using Alsaren.Infrastructure;
using Xunit;

namespace Alsaren.Tests.Foundation
{
    [Collection("Foundation statics")]
    public class ServiceManagerSettingsTests : IDisposable
    {
        private readonly Settings _settings = new Settings();
        private readonly string _root = Path.Combine(Path.GetTempPath(), "alsaren-sm-" + Guid.NewGuid().ToString("N"));

        public ServiceManagerSettingsTests()
        {
            FoundationSetup.Run();
            Directory.CreateDirectory(_root);
            ServiceManager.AssignRootPath(_root);
            ResourceManager.Initialize(_settings);
        }

        public void Dispose()
        {
            Directory.Delete(_root, true);
        }

        [Fact]
        public void FoldersComeFromThePathManagerSettings()
        {
            Directory.CreateDirectory(Path.Combine(_root, "product"));
            _settings.Set("PathManager", "UserdefinedFolder", "Userdefined");
            _settings.Set("PathManager", "ProductDefault", "product");
            _settings.Set("PathManager", "AlsarenServiceTools", "d:/Tools");

            Assert.Equal(Path.Combine(_root, "Userdefined"), ServiceManager.UserDefinedPath);
            Assert.Equal(Path.GetFullPath(Path.Combine(_root, "product")), ServiceManager.ProductDefaultPath);
            Assert.Equal("d:/Tools", ServiceManager.AlsarenServiceToolsPath);
        }

        [Fact]
        public void MissingOrUnsetFoldersFallBack()
        {
            _settings.Set("PathManager", "UserdefinedFolder", "\\\\server:share");
            _settings.Set("PathManager", "ProductDefault", "not-there");
            _settings.Set("PathManager", "FactoryDefault", "not-there");

            Assert.Equal("c:/Userdefined", ServiceManager.UserDefinedPath);
            Assert.Equal(string.Empty, ServiceManager.ProductDefaultPath);
            Assert.Throws<ArgumentException>(() => ServiceManager.FactoryDefaultPath);
            Assert.Throws<NotSupportedException>(() => ServiceManager.GetPath("ImageRepository"));
        }

        /// <summary>
        /// An IResourceManager over a dictionary of section/key values.
        /// </summary>
        private class Settings : IResourceManager
        {
            private readonly Dictionary<string, string> _values = new Dictionary<string, string>();

            public void Set(string section, string key, string value)
            {
                _values[section + "/" + key] = value;
            }

            public string AppSettings(string key, string defaultValue) => defaultValue;

            public T GetValueAfterHardwareDetected<T>(string section, string key, T defaultValue) => GetValue(section, key, defaultValue);

            public T GetValue<T>(string section, string key, T defaultValue)
            {
                string value;
                return _values.TryGetValue(section + "/" + key, out value) ? (T)Convert.ChangeType(value, typeof(T)) : defaultValue;
            }

            public string AppSettings(string section, string key, string defaultValue) => GetValue(section, key, defaultValue);

            public IList<KeyValuePair<string, string>> AppSetting(string section) => new List<KeyValuePair<string, string>>();

            public void UpdateDefaultValue(string section, string key, string value) => Set(section, key, value);
        }
    }
}
