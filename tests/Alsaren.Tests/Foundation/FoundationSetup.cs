using System;
using System.Collections.Generic;
using System.IO;
using Alsaren.Infrastructure;
using Xunit;

namespace Alsaren.Tests.Foundation
{
    /// <summary>
    /// Starts the foundation the way a host does: app settings and the OS (this is Linux, so the
    /// native heaps are MarshalHeaps), the log in the temp folder.
    /// </summary>
    internal static class FoundationSetup
    {
        private static readonly object Locker = new object();
        private static bool _done;

        public static void Run()
        {
            lock (Locker)
            {
                if (!_done)
                {
                    var settings = new AppSettingTable();
                    settings.AddKeyValue("logFileName", Path.Combine(Path.GetTempPath(), "alsaren-tests", "foundation.log"));
                    ServiceManager.RegisterAppSettingProvider(settings, AlsarenOsPlatform.Linux);
                    _done = true;
                }
            }
        }

        private class AppSettingTable : IAppSettingProvider
        {
            private readonly Dictionary<string, string> _values = new Dictionary<string, string>();

            public string AppSettings(string key, string defaultValue)
            {
                string value;
                return _values.TryGetValue(key, out value) ? value : defaultValue;
            }

            public void AddKeyValue(string key, string value)
            {
                _values[key] = value;
            }
        }
    }

    /// <summary>
    /// Tests that change ServiceManager's or ResourceManager's static state run one at a time.
    /// </summary>
    [CollectionDefinition("Foundation statics", DisableParallelization = true)]
    public class FoundationStaticsCollection
    {
    }
}
