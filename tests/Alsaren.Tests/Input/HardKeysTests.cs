using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Alsaren.Acq;
using Alsaren.Infrastructure.Enums;
using Alsaren.Models.Base;
using Alsaren.Models.Base.ProbeAndApplications;
using Alsaren.Modules.MeasureModule;
using Alsaren.Services.InputServices;
using Alsaren.Tests.Models;
using HardKeyboardAdapter;
using Xunit;

namespace Alsaren.Tests.Input
{
    /// <summary>
    /// Keys of the hard keyboard as its HID link reports them (the link is a stand-in that finds no
    /// keyboard; the program's key map stands all the same).
    /// </summary>
    [Collection("Foundation statics")]
    public class HardKeysTests : IDisposable
    {
        private readonly ModelSettings _settings = new ModelSettings();

        public void Dispose() => _settings.Dispose();

        private static void Press(ManagedParamIds key)
        {
            HardkeyboardImpl.Current.ReportKey(key, 1);
            HardkeyboardImpl.Current.ReportKey(key, 0);
        }

        [Fact]
        public void TheFreezeKeyFreezesTheLiveImageAndUnfreezesIt()
        {
            _settings.Write("etc/probe&apps/predefinedApplications.xml",
                "<?xml version=\"1.0\"?>\n<ArrayOfApplicationCategoryInfo>\n  <ApplicationCategoryInfo id=\"ABD\" name=\"Abdomen\">\n" +
                "    <Applications>\n      <App id=\"Abd\" name=\"Abdomen\" category=\"ABD\" />\n    </Applications>\n" +
                "  </ApplicationCategoryInfo>\n</ArrayOfApplicationCategoryInfo>\n");
            Directory.CreateDirectory(Path.Combine(_settings.Root, "Userdefined"));
            _settings.Set("PathManager", "ProbeAppFolder", "etc/probe&apps").Set("PathManager", "UserdefinedFolder", "Userdefined")
                .Set("Probes", "AllAvailableProbes", "C5-2").Set("ProbeDefinition", "C5-2", "id:C52,app:Abd,categories:ABD");
            ProbeApplicationConfigurationManager.RegisterProbeApplicationConfigurationProvider(new DefaultProbeApplicationConfigurationProvider());
            var manager = new ProbeManager(Path.Combine(_settings.Root, "params"));
            _settings.Services.RegisterService(typeof(IProbeManager), manager);
            manager.Initialize();
            ((ProbeSlot)manager.ProbeSlots[0]).OnProbeConnected(manager.SupportedProbes.Single(), new PhysicalProbeId(7));
            new HardkeyboardServiceImpl();
            var liveVisual = manager.ScanImage.LiveVisual;
            liveVisual.Freezed = false;

            Press(ManagedParamIds.Freeze);
            Assert.True(liveVisual.Freezed);

            Press(ManagedParamIds.Freeze);
            Assert.False(liveVisual.Freezed);
        }

        [Fact]
        public void TheMeasureKeyStartsMeasuring()
        {
            var measuring = new List<bool>();
            _settings.Services.RegisterService(typeof(IMeasureService), new InterfaceDouble<IMeasureService>()
                .Answer("set_IsMeasureRunning", args => { measuring.Add((bool)args[0]); return null; }).Object);
            new HardkeyboardServiceImpl();

            Press(ManagedParamIds.Measure);

            Assert.Equal(new[] { true }, measuring);
        }
    }
}
