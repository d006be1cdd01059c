using System.Collections.Generic;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Enums;
using Alsaren.Models.Base;
using Alsaren.Modules.MeasureModule;
using Alsaren.Services.InputServices;
using Alsaren.Tests.Foundation;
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
    public class HardKeysTests
    {
        private static void Press(ManagedParamIds key)
        {
            HardkeyboardImpl.Current.ReportKey(key, 1);
            HardkeyboardImpl.Current.ReportKey(key, 0);
        }

        [Fact]
        public void TheFreezeKeyFreezesTheLiveImageAndUnfreezesIt()
        {
            using (var shipped = new ShippedStart())
            {
                // The start's settings and the probe manager as the start makes it, over the product's factory folder;
                // its second step plugs the acquisition stand-in's probe into the first port. (Not the whole start: under
                // Mono it leaves a measure feature that holds WPF types unloadable, which fails the measure tests that
                // run after this class.)
                shipped.Settings();
                var manager = new ProbeManager(ServiceManager.FactoryDefaultPath);
                manager.Initialize();
                ServiceManager.Instance.RegisterService(typeof(IProbeManager), manager);
                manager.PostInitialize();
                // As App registers it.
                new HardkeyboardServiceImpl();
                var liveVisual = manager.ScanImage.LiveVisual;
                liveVisual.Freezed = false;

                Press(ManagedParamIds.Freeze);
                Assert.True(liveVisual.Freezed);

                Press(ManagedParamIds.Freeze);
                Assert.False(liveVisual.Freezed);
            }
        }

        [Fact]
        public void TheMeasureKeyStartsMeasuring()
        {
            var measuring = new List<bool>();
            using (var settings = new ModelSettings())
            {
                settings.Services.RegisterService(typeof(IMeasureService), new InterfaceDouble<IMeasureService>()
                    .Answer("set_IsMeasureRunning", args => { measuring.Add((bool)args[0]); return null; }).Object);
                new HardkeyboardServiceImpl();

                Press(ManagedParamIds.Measure);
            }

            Assert.Equal(new[] { true }, measuring);
        }
    }
}
