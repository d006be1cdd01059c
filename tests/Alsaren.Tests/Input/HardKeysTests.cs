using System.Collections.Generic;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.Interfaces;
using Alsaren.Models.Base;
using Alsaren.Modules.MeasureModule;
using Alsaren.Presentation.Shell.Startup;
using Alsaren.Services.InputServices;
using Alsaren.Tests.Foundation;
using Alsaren.Tests.Models;
using HardKeyboardAdapter;
using Xunit;

namespace Alsaren.Tests.Input
{
    /// <summary>
    /// Keys of the hard keyboard as its HID link reports them (the link is a stand-in that finds no
    /// keyboard; the program's key map stands all the same). The measure service is doubled: MeasureServiceImpl
    /// measures only after its PostInitialize, which takes the clipboard service (ClipboardServiceImpl needs
    /// PresentationFramework).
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
                // The start, with the keyboard service as App registers it; the probe manager's second step plugs the
                // acquisition stand-in's probe into the first port.
                shipped.Start(new ServiceRegistration(() => new HardkeyboardServiceImpl(), typeof(IHardkeyboardService)));
                var manager = ServiceManager.Instance.GetService<IProbeManager>();
                ((IPostInitialize)manager).PostInitialize();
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
            using (var shipped = new ShippedStart())
            {
                shipped.Start(new ServiceRegistration(() => new HardkeyboardServiceImpl(), typeof(IHardkeyboardService)));
                var measuring = new List<bool>();
                ServiceManager.Instance.RegisterService(typeof(IMeasureService), new InterfaceDouble<IMeasureService>()
                    .Answer("set_IsMeasureRunning", args => { measuring.Add((bool)args[0]); return null; }).Object);

                Press(ManagedParamIds.Measure);

                Assert.Equal(new[] { true }, measuring);
            }
        }
    }
}
