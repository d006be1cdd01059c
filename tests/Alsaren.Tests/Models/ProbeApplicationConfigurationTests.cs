using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Alsaren.Models.Base.ProbeAndApplications;
using Xunit;

namespace Alsaren.Tests.Models
{
    [Collection("Foundation statics")]
    public class ProbeApplicationConfigurationTests : IDisposable
    {
        private const string Predefined =
            "<?xml version=\"1.0\"?>\n<ArrayOfApplicationCategoryInfo>\n" +
            "  <ApplicationCategoryInfo id=\"ABD\" name=\"Abdomen\">\n    <Applications>\n" +
            "      <App id=\"Abd\" name=\"Abdomen\" category=\"ABD\" />\n      <App id=\"Kidney\" name=\"Kidney\" category=\"ABD\" />\n" +
            "    </Applications>\n  </ApplicationCategoryInfo>\n" +
            "  <ApplicationCategoryInfo id=\"ob\" name=\"OB\">\n    <Applications>\n      <App id=\"OB1\" name=\"OB 1\" category=\"ob\" />\n" +
            "    </Applications>\n  </ApplicationCategoryInfo>\n</ArrayOfApplicationCategoryInfo>\n";

        private readonly ModelSettings _settings = new ModelSettings();

        public ProbeApplicationConfigurationTests()
        {
            _settings.Write("etc/probe&apps/predefinedApplications.xml", Predefined);
            Directory.CreateDirectory(Path.Combine(_settings.Root, "Userdefined"));
            _settings.Set("PathManager", "ProbeAppFolder", "etc/probe&apps")
                .Set("PathManager", "UserdefinedFolder", "Userdefined")
                .Set("Probes", "AllAvailableProbes", "C5-2 L12-4")
                .Set("ProbeDefinition", "C5-2", "id:C52,app:Abd,categories:ABD")
                .Set("ProbeDefinition", "L12-4", "id:L124,app:OB1,categories:ob");
        }

        public void Dispose() => _settings.Dispose();

        [Fact]
        public void ApplicationPresetsLoadPerProbeAndASavedPresetIsWhatTheNextLoadReads()
        {
            var configuration = ProbeApplicationConfigurationManager.NewInstance;

            Assert.Equal(new[] { "C5-2", "L12-4" }, configuration.AvailableProbeTypeInfos.Select(x => x.Name).OrderBy(x => x));
            var abdomen = configuration.ProbeAppCategories["C5-2"].Single();
            Assert.Equal(new[] { "Abd", "Kidney" }, abdomen.Applications.Select(x => x.Id));
            Assert.Equal("OB1", configuration.ProbeAppCategories["L12-4"].Single().Applications.Single().Id);

            abdomen.Applications.Single(x => x.Id == "Kidney").IsPreferred = true;
            configuration.SaveApplications("C5-2", new List<ApplicationCategoryInfo> { abdomen });

            Assert.True(File.Exists(Path.Combine(_settings.Root, "Userdefined", "Probe&Apps5", "C5-2.xml")));
            var reloaded = ProbeApplicationConfigurationManager.NewInstance.ProbeAppCategories["C5-2"].Single();
            Assert.True(reloaded.Applications.Single(x => x.Id == "Kidney").IsPreferred);
            Assert.Equal("Kidney", configuration.ProbeTypeInfos.Single(x => x.Name == "C5-2").PreferredApplication);

            configuration.DeleteApplications("C5-2");
            Assert.False(ProbeApplicationConfigurationManager.NewInstance.ProbeAppCategories["C5-2"].Single().Applications.Single(x => x.Id == "Kidney").IsPreferred);
        }

        [Fact]
        public void TheProductsProbeListIsUsedUnlessAcquisitionParametersAreUnderTest()
        {
            _settings.Set("Product-ProbeSpecification", "C5-2", "1");
            Assert.Equal("C5-2", ProbeApplicationConfigurationManager.NewInstance.AvailableProbeTypeInfos.Single().Name);

            _settings.Set("Product-GeneralSpecification", "AllowSpecifiedSettings", "true")
                .Set("FactoryDebug", "ReadDongle", "0").Set("FactoryDebug", "AcqParamsTest", "1");
            Assert.Equal(2, ProbeApplicationConfigurationManager.NewInstance.AvailableProbeTypeInfos.Count);
        }

        [Fact]
        public void NoSupportedProbeStopsTheLoad()
        {
            _settings.Set("Product-GeneralSpecification", "NotSupportProbes", "C5-2 L12-4");
            Assert.Throws<NotSupportedException>(() => ProbeApplicationConfigurationManager.NewInstance);
        }
    }
}
