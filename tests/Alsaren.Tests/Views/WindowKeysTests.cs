using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection.Metadata;
using System.Reflection.PortableExecutable;
using System.Xml.Linq;
using Xunit;

namespace Alsaren.Tests.Views
{
    /// <summary>
    /// Each key of the window table opens a 015 window that the build holds, and that window (or the
    /// 015 window it derives from) builds its view model in GenerateViewModel. The windows derive from
    /// WPF classes, which Mono can't load, so the program's metadata is read instead of its types.
    /// </summary>
    public class WindowKeysTests
    {
        [Fact]
        public void EveryKeyOpensABuiltWindowThatMakesItsViewModel()
        {
            var directory = AppDomain.CurrentDomain.BaseDirectory;
            var table = XDocument.Load(Path.Combine(directory, "..\\etc\\themes\\WindowTypeConfiguration.xml"));
            var typeNames = table.Root.Elements("WindowTypeMapItem").Select(x => (string)x.Attribute("TypeName")).ToList();

            using (var stream = File.OpenRead(Path.Combine(directory, "Alsaren.exe")))
            using (var pe = new PEReader(stream))
            {
                var reader = pe.GetMetadataReader();
                var types = reader.TypeDefinitions.Select(reader.GetTypeDefinition).Where(x => x.GetDeclaringType().IsNil)
                    .ToDictionary(x => reader.GetString(x.Namespace) + "." + reader.GetString(x.Name));

                Assert.All(typeNames, x => Assert.True(types.ContainsKey(x), x + " is not in the build"));
                Assert.All(typeNames, x => Assert.True(MakesViewModel(reader, types, x), x + " makes no view model in GenerateViewModel"));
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
