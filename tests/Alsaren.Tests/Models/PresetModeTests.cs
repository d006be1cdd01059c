using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Alsaren.Infrastructure.Interfaces;
using Alsaren.Models.Base.ProbeAndApplications;
using Xunit;

namespace Alsaren.Tests.Models
{
    /// <summary>
    /// Preset mode (the system setting ParamsPresetMode): the factory writes the presets of the
    /// product package, not of a user.
    /// </summary>
    [Collection("Foundation statics")]
    public class PresetModeTests : IDisposable
    {
        private readonly ModelSettings _settings = new ModelSettings();

        public PresetModeTests()
        {
            _settings.Write("etc/probe&apps/predefinedApplications.xml",
                "<?xml version=\"1.0\"?>\n<ArrayOfApplicationCategoryInfo>\n  <ApplicationCategoryInfo id=\"ABD\" name=\"Abdomen\">\n" +
                "    <Applications>\n      <App id=\"Abd\" name=\"Abdomen\" category=\"ABD\" />\n      <App id=\"Kidney\" name=\"Kidney\" category=\"ABD\" />\n" +
                "    </Applications>\n  </ApplicationCategoryInfo>\n</ArrayOfApplicationCategoryInfo>\n");
            Directory.CreateDirectory(Path.Combine(_settings.Root, "Userdefined"));
            Directory.CreateDirectory(Path.Combine(_settings.Root, "Package", "Probe&Apps"));
            _settings.Set("PathManager", "ProbeAppFolder", "etc/probe&apps")
                .Set("PathManager", "UserdefinedFolder", "Userdefined")
                .Set("PathManager", "PackageDefault", "Package")
                .Set("Probes", "AllAvailableProbes", "C5-2")
                .Set("ProbeDefinition", "C5-2", "id:C52,app:Abd,categories:ABD");
        }

        public void Dispose() => _settings.Dispose();

        [Fact]
        public void InPresetModeAnApplicationPresetIsSavedToThePackageAndNotToTheUser()
        {
            _settings.Services.RegisterService(typeof(ISystemSettingValues),
                new InterfaceDouble<ISystemSettingValues>().Answer("GetParameterValue", args => (object)((string)args[0] == "ParamsPresetMode")).Object);
            var configuration = ProbeApplicationConfigurationManager.NewInstance;
            var abdomen = configuration.ProbeAppCategories["C5-2"].Single();
            abdomen.Applications.Single(x => x.Id == "Kidney").IsPreferred = true;

            configuration.SaveApplications("C5-2", new List<ApplicationCategoryInfo> { abdomen });

            Assert.NotEmpty(Directory.GetFiles(Path.Combine(_settings.Root, "Package", "Probe&Apps")));
            Assert.Empty(Directory.GetFileSystemEntries(Path.Combine(_settings.Root, "Userdefined")));
            Assert.True(ProbeApplicationConfigurationManager.NewInstance.ProbeAppCategories["C5-2"].Single()
                .Applications.Single(x => x.Id == "Kidney").IsPreferred);
        }
    }
}
