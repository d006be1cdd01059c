using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection.Metadata;
using System.Reflection.PortableExecutable;
using System.Xml.Serialization;
using Alsaren.Services.UIService;
using Xunit;

namespace Alsaren.Tests.UI
{
    /// <summary>
    /// The UI service itself holds WPF types and can't load under Mono; this reads the window table
    /// it loads, from where it looks (..\etc\themes beside the program), through its map item. Each key
    /// opens a 015 window that the build holds, and that window (or the 015 window it derives from)
    /// builds its view model in GenerateViewModel. The windows derive from WPF classes, so the
    /// program's metadata is read instead of its types.
    /// </summary>
    public class WindowTypeConfigurationTests
    {
        [Fact]
        public void EveryWindowKeyOpensTheBuiltWorkstationWindowOfThatNameThatMakesItsViewModel()
        {
            var directory = AppDomain.CurrentDomain.BaseDirectory;
            WindowTypeMapItem[] items;
            using (var stream = File.OpenRead(Path.Combine(directory, "..\\etc\\themes\\WindowTypeConfiguration.xml")))
            {
                items = (WindowTypeMapItem[])new XmlSerializer(typeof(WindowTypeMapItem[]), new XmlRootAttribute("WindowTypeConfiguration")).Deserialize(stream);
            }

            // Keys the services and view models open by name.
            foreach (var key in new[] { "SystemSettingWindow", "ArchiveWindow", "MeasureWindow", "NewExamUI", "PrintSettingsWindow", "OBGraph" })
            {
                Assert.Contains(items, x => x.Key == key);
            }
            // The service reports a closed window destroyed by matching its class name to the key.
            Assert.All(items, x => Assert.EndsWith("." + x.Key, x.TypeName));
            Assert.All(items, x => Assert.Equal("Alsaren", x.AssemblyName));

            using (var stream = File.OpenRead(Path.Combine(directory, "Alsaren.exe")))
            using (var pe = new PEReader(stream))
            {
                var reader = pe.GetMetadataReader();
                var types = reader.TypeDefinitions.Select(reader.GetTypeDefinition).Where(x => x.GetDeclaringType().IsNil)
                    .ToDictionary(x => reader.GetString(x.Namespace) + "." + reader.GetString(x.Name));

                Assert.All(items, x => Assert.True(types.ContainsKey(x.TypeName), x.TypeName + " is not in the build"));
                Assert.All(items, x => Assert.True(MakesViewModel(reader, types, x.TypeName), x.TypeName + " makes no view model in GenerateViewModel"));
            }
        }

        private static bool MakesViewModel(MetadataReader reader, Dictionary<string, TypeDefinition> types, string typeName)
        {
            TypeDefinition type;
            while (typeName.StartsWith("Alsaren.Presentation.Shell.") && types.TryGetValue(typeName, out type))
            {
                if (type.GetMethods().Any(x => reader.GetString(reader.GetMethodDefinition(x).Name) == "GenerateViewModel"))
                {
                    return true;
                }
                if (type.BaseType.Kind != HandleKind.TypeDefinition)
                {
                    return false;
                }
                var baseType = reader.GetTypeDefinition((TypeDefinitionHandle)type.BaseType);
                typeName = reader.GetString(baseType.Namespace) + "." + reader.GetString(baseType.Name);
            }
            return false;
        }
    }
}
