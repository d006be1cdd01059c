using System;
using System.IO;
using System.Linq;
using Alsaren.Acq;
using Alsaren.Models.Base;
using Alsaren.Models.Base.ProbeAndApplications;
using Alsaren.Modules.ProbApplicationModule;
using Alsaren.Tests.Models;
using Xunit;

namespace Alsaren.Tests.ViewModels
{
    /// <summary>
    /// The probe manager's slots: a probe plugged into a port, an application chosen for it and
    /// the slot activated make the live visual scan that probe with that application, which the
    /// probe type then starts with.
    /// </summary>
    [Collection("Foundation statics")]
    public class ProbeSelectionTests : IDisposable
    {
        private const string Predefined =
            "<?xml version=\"1.0\"?>\n<ArrayOfApplicationCategoryInfo>\n" +
            "  <ApplicationCategoryInfo id=\"ABD\" name=\"Abdomen\">\n    <Applications>\n" +
            "      <App id=\"Abd\" name=\"Abdomen\" category=\"ABD\" />\n      <App id=\"Kidney\" name=\"Kidney\" category=\"ABD\" />\n" +
            "    </Applications>\n  </ApplicationCategoryInfo>\n</ArrayOfApplicationCategoryInfo>\n";

        private readonly ModelSettings _settings = new ModelSettings();

        public ProbeSelectionTests()
        {
            _settings.Write("etc/probe&apps/predefinedApplications.xml", Predefined);
            Directory.CreateDirectory(Path.Combine(_settings.Root, "Userdefined"));
            _settings.Set("PathManager", "ProbeAppFolder", "etc/probe&apps")
                .Set("PathManager", "UserdefinedFolder", "Userdefined")
                .Set("Probes", "AllAvailableProbes", "C5-2")
                .Set("Probes", "SlotCount", "2")
                .Set("ProbeDefinition", "C5-2", "id:C52,app:Abd,categories:ABD");
            ProbeApplicationConfigurationManager.RegisterProbeApplicationConfigurationProvider(new DefaultProbeApplicationConfigurationProvider());
        }

        public void Dispose() => _settings.Dispose();

        [Fact]
        public void AChosenApplicationOnTheActivatedSlotIsWhatTheLiveVisualScansWith()
        {
            var manager = new ProbeManager(Path.Combine(_settings.Root, "params"));
            _settings.Services.RegisterService(typeof(IProbeManager), manager);
            manager.Initialize();
            Assert.Equal(2, manager.ProbeSlots.Count);
            Assert.True(manager.ProbeSlots[0].IsActive);
            Assert.True(manager.ScanImage.LiveVisual.Freezed);

            var slot = (ProbeSlot)manager.ProbeSlots[1];
            slot.OnProbeConnected(manager.SupportedProbes.Single(), new PhysicalProbeId(7));
            Assert.Equal(ProbeStates.Connected, slot.ProbeState);
            Assert.Equal("Abd", slot.Application.Id);

            var kidney = slot.CategoryInfos.Single().Applications.Single(x => x.Id == "Kidney");
            slot.Application = kidney;
            slot.ForceActive();

            Assert.Equal(ProbeStates.Active, slot.ProbeState);
            Assert.Same(slot.ConnectedProbe, manager.ScanImage.LiveVisual.Probe);
            Assert.Equal("Kidney", manager.ActiveVisualProbe.Application.Id);
            Assert.Equal("Kidney", manager.ActiveVisualProbe.TypeInfo.PreferredApplication);

            manager.ScanImage.LiveVisual.Freezed = false;
            Assert.False(manager.ScanImage.LiveVisual.Freezed);

            slot.OnProbeDisconnected();
            Assert.Null(manager.ScanImage.LiveVisual.Probe);
            Assert.True(manager.ScanImage.LiveVisual.Freezed);
        }

        [Fact]
        public void AnApplicationTheProbeDoesNotOfferIsRefused()
        {
            var manager = new ProbeManager(Path.Combine(_settings.Root, "params"));
            _settings.Services.RegisterService(typeof(IProbeManager), manager);
            manager.Initialize();
            var slot = (ProbeSlot)manager.ProbeSlots[0];
            slot.OnProbeConnected(manager.SupportedProbes.Single(), new PhysicalProbeId(7));

            slot.Application = new ApplicationInfo { Id = "OB1", Name = "OB 1" };

            Assert.Equal("Abd", slot.Application.Id);
            Assert.Null(slot.ConnectedProbe.TypeInfo.PreferredApplication);
        }
    }
}
