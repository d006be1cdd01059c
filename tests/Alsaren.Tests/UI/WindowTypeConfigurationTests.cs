using System;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Alsaren.Services.UIService;
using Xunit;

namespace Alsaren.Tests.UI
{
    /// <summary>
    /// The UI service itself holds WPF types and can't load under Mono; this reads the window table
    /// it loads, from where it looks (..\etc\themes beside the program), through its map item.
    /// </summary>
    public class WindowTypeConfigurationTests
    {
        [Fact]
        public void EveryWindowKeyMapsToTheWorkstationClassOfThatName()
        {
            var path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..\\etc\\themes\\WindowTypeConfiguration.xml");
            WindowTypeMapItem[] items;
            using (var stream = File.OpenRead(path))
            {
                items = (WindowTypeMapItem[])new XmlSerializer(typeof(WindowTypeMapItem[]), new XmlRootAttribute("WindowTypeConfiguration")).Deserialize(stream);
            }

            // Keys the services and view models open by name.
            foreach (var key in new[] { "SystemSettingWindow", "ArchiveWindow", "MeasureWindow", "NewExamUI", "PrintSettingsWindow", "OBGraph" })
            {
                Assert.Contains(items, x => x.Key == key);
            }
            Assert.Equal(items.Length, items.Select(x => x.Key).Distinct().Count());
            // The service reports a closed window destroyed by matching its class name to the key.
            Assert.All(items, x => Assert.EndsWith("." + x.Key, x.TypeName));
            Assert.All(items, x => Assert.Equal("Alsaren", x.AssemblyName));
        }
    }
}
