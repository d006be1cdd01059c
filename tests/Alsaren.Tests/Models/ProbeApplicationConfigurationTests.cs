/*
 * Starts the shipped workstation for each test and builds a fresh configuration through
 * ProbeApplicationConfigurationManager.NewInstance after each change, so every check sees what a
 * new load reads. Settings are changed with ResourceManager.UpdateDefaultValue before the load
 * that should see them. The tests cover a per-probe preset file saved to and deleted from the user
 * folder, the product settings that narrow or restore the probe list, and the load throwing when
 * no probe is left.
 */
using System;
using System.IO;
using System.Linq;
using Alsaren.Infrastructure;
using Alsaren.Models.Base.ProbeAndApplications;
using Alsaren.Tests.Foundation;
using Xunit;

namespace Alsaren.Tests.Models
{
    /// <summary>
    /// The probes and applications the workstation's start reads from the shipped settings (AppSetting.ini's probes,
    /// etc\probe&amp;apps\predefinedApplications.xml), and the user's application presets.
    /// </summary>
    [Collection("Foundation statics")]
    public class ProbeApplicationConfigurationTests : IDisposable
    {
        private readonly ShippedStart _shipped = new ShippedStart();

        public ProbeApplicationConfigurationTests()
        {
            // The start installs the settings and the root folder that the configuration reads.
            _shipped.Start();
        }

        public void Dispose() => _shipped.Dispose();

        [Fact]
        public void ApplicationPresetsLoadPerProbeAndASavedPresetIsWhatTheNextLoadReads()
        {
            var configuration = ProbeApplicationConfigurationManager.NewInstance;

            // Names are sorted so that only the set of the two shipped probes is compared, not the
            // order of the load.
            Assert.Equal(new[] { "C5-2", "L12-5" }, configuration.AvailableProbeTypeInfos.Select(x => x.Name).OrderBy(x => x));
            var categories = configuration.ProbeAppCategories["C5-2"];
            var probe = configuration.ProbeTypeInfos.Single(x => x.Name == "C5-2");
            Assert.Contains(categories.SelectMany(x => x.Applications), x => x.Id == probe.Application);
            // The probe's own default application is skipped, so the preferred flag set below is
            // not confused with it.
            var chosen = categories.SelectMany(x => x.Applications).Last(x => x.Id != probe.Application);

            chosen.IsPreferred = true;
            configuration.SaveApplications("C5-2", categories.ToList());

            // The save writes C5-2.xml under Userdefined\Probe&Apps5 in the root. A second
            // NewInstance reads the flag back from that file.
            Assert.True(File.Exists(Path.Combine(_shipped.Root, "Userdefined", "Probe&Apps5", "C5-2.xml")));
            Assert.True(Application(ProbeApplicationConfigurationManager.NewInstance, chosen.Id).IsPreferred);
            // The probe object comes from the first configuration, so the save also updates its
            // PreferredApplication.
            Assert.Equal(chosen.Id, probe.PreferredApplication);

            // Once the user file is deleted, a new load falls back to the shipped applications,
            // where the chosen one is not preferred.
            configuration.DeleteApplications("C5-2");
            Assert.False(Application(ProbeApplicationConfigurationManager.NewInstance, chosen.Id).IsPreferred);
        }

        [Fact]
        public void TheProductsProbeListIsUsedUnlessAcquisitionParametersAreUnderTest()
        {
            // As a product's settings file read after the licence check gives them.
            ResourceManager.UpdateDefaultValue("Product-ProbeSpecification", "C5-2", "1");
            // With only C5-2 set in Product-ProbeSpecification, the list shrinks from two probes
            // to one.
            Assert.Equal("C5-2", ProbeApplicationConfigurationManager.NewInstance.AvailableProbeTypeInfos.Single().Name);

            ResourceManager.UpdateDefaultValue("Product-GeneralSpecification", "AllowSpecifiedSettings", "true");
            ResourceManager.UpdateDefaultValue("FactoryDebug", "ReadDongle", "0");
            ResourceManager.UpdateDefaultValue("FactoryDebug", "AcqParamsTest", "1");
            // All three settings together bring back both shipped probes despite the product's
            // list.
            Assert.Equal(2, ProbeApplicationConfigurationManager.NewInstance.AvailableProbeTypeInfos.Count);
        }

        [Fact]
        public void NoSupportedProbeStopsTheLoad()
        {
            // Both shipped probes are listed as not supported, so none is left, and the load
            // throws instead of returning an empty list.
            ResourceManager.UpdateDefaultValue("Product-GeneralSpecification", "NotSupportProbes", "C5-2 L12-5");
            Assert.Throws<NotSupportedException>(() => ProbeApplicationConfigurationManager.NewInstance);
        }

        /// <summary>
        /// Reads an application of C5-2 by id from a given load, and throws unless exactly one
        /// matches.
        /// </summary>
        private static ApplicationInfo Application(ProbeApplicationConfiguration configuration, string id)
        {
            return configuration.ProbeAppCategories["C5-2"].SelectMany(x => x.Applications).Single(x => x.Id == id);
        }
    }
}
