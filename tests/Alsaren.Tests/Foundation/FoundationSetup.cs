using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Alsaren.Infrastructure;
using Xunit;
using Xunit.Abstractions;
using Xunit.Sdk;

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

    /// <summary>
    /// Tests that build measure items (a measure folder's items include the LV Simpson ones, GeoItem&lt;SimpsonPathFeature&gt;).
    /// They run before every other collection (MeasureItemsFirst): under Mono, the workstation's start (Bootstrapper.Start,
    /// AdornerConfiguration's typeof(SimpsonPathFeature)) makes Mono lay out SimpsonPathFeature, whose PresentationCore
    /// fields (PathGeometry, PointCollection) Mono can't load; Mono then keeps that type failed for the whole test run, and
    /// a measure item made after it fails with a TypeLoadException. A class that runs the start must not join this collection.
    /// </summary>
    [CollectionDefinition(Name, DisableParallelization = true)]
    public class MeasureItemsCollection
    {
        public const string Name = "Measure items, before any start";
    }

    /// <summary>
    /// Tests that make the OB graph's view model. Its printer selector makes a PrintConfiguration, whose ReachFramework
    /// field Mono can't load; Mono then keeps that type failed for the whole run, and a print key action made after it
    /// fails with a TypeLoadException. They run after every other collection (MeasureItemsFirst).
    /// </summary>
    [CollectionDefinition(Name, DisableParallelization = true)]
    public class ObGraphCollection
    {
        public const string Name = "OB graph, after every other";
    }

    /// <summary>
    /// The default order of the test collections, the measure items' collection first, the OB graph's last.
    /// </summary>
    public class MeasureItemsFirst : ITestCollectionOrderer
    {
        public IEnumerable<ITestCollection> OrderTestCollections(IEnumerable<ITestCollection> testCollections)
        {
            return new DefaultTestCollectionOrderer().OrderTestCollections(testCollections).OrderBy(x => x.DisplayName != MeasureItemsCollection.Name)
                .ThenBy(x => x.DisplayName == ObGraphCollection.Name);
        }
    }
}
