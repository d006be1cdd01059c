using System.Collections.Generic;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Modes;
using Alsaren.Models.Base.Visuals;
using Alsaren.Services.SystemServices;
using Alsaren.Tests.Models;
using Xunit;

namespace Alsaren.Tests.SystemServices
{
    /// <summary>
    /// Auto-freeze power saving on a live image that the probe manager (another part's) shows.
    /// </summary>
    [Collection("Foundation statics")]
    public class PowerSavingTests
    {
        [Fact]
        public void AutoFreezeFreezesTheLiveImageOncePerSavingAndAgainAfterARestore()
        {
            using (var settings = new ModelSettings())
            {
                var freezes = new List<bool>();
                Show(settings, new InterfaceDouble<ILiveVisual>()
                    .Answer("WorkingModes", new List<IMode>())
                    .Answer("set_Freezed", args => { freezes.Add((bool)args[0]); return null; }).Object);
                var powerSaving = new PowerSavingImpl();

                powerSaving.AutoFreeze(true);
                powerSaving.AutoFreeze(true);
                Assert.Equal(new[] { true }, freezes);

                powerSaving.AutoFreeze(false);
                powerSaving.AutoFreeze(true);
                Assert.Equal(new[] { true, true }, freezes);
            }
        }

        [Fact]
        public void AFrozenImageOrACbiModeIsNotFrozenAgain()
        {
            using (var settings = new ModelSettings())
            {
                var freezes = new List<bool>();
                Show(settings, new InterfaceDouble<ILiveVisual>()
                    .Answer("IsFreezed", true)
                    .Answer("set_Freezed", args => { freezes.Add((bool)args[0]); return null; }).Object);
                new PowerSavingImpl().AutoFreeze(true);

                Show(settings, new InterfaceDouble<ILiveVisual>()
                    .Answer("WorkingModes", new List<IMode>())
                    .Answer("ActiveMode", new InterfaceDouble<ICBI>().Object)
                    .Answer("set_Freezed", args => { freezes.Add((bool)args[0]); return null; }).Object);
                new PowerSavingImpl().AutoFreeze(true);

                Assert.Empty(freezes);
            }
        }

        private static void Show(ModelSettings settings, ILiveVisual visual)
        {
            var scanImage = new InterfaceDouble<IScanImage>().Answer("LiveVisual", visual).Object;
            settings.Services.RegisterService(typeof(IProbeManager), new InterfaceDouble<IProbeManager>().Answer("ScanImage", scanImage).Object);
        }
    }
}
