using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Threading;
using Alsaren.Infrastructure.Interfaces;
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

        [Fact]
        public void ALiveImageLeftIdleForTheAutoFreezeTimeOutFreezes()
        {
            using (var settings = new ModelSettings())
            {
                var freezes = new List<bool>();
                Show(settings, new InterfaceDouble<ILiveVisual>()
                    .Answer("WorkingModes", new List<IMode>())
                    .Answer("set_Freezed", args => { freezes.Add((bool)args[0]); return null; }).Object);
                // 0.005 minutes: 0.3 s
                settings.Services.RegisterService(typeof(ISystemSettingValues), new InterfaceDouble<ISystemSettingValues>()
                    .Answer("GetParameterValue", args => (string)args[0] == "AutoFreezeTimeOut" ? "0.005" : args[1]).Object);
                new PowerSavingImpl().PostInitialize();

                var waited = Stopwatch.StartNew();
                var frame = new DispatcherFrame();
                var poll = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(50) };
                poll.Tick += (sender, e) => frame.Continue = freezes.Count == 0 && waited.Elapsed < TimeSpan.FromSeconds(10);
                poll.Start();
                Dispatcher.PushFrame(frame);
                poll.Stop();

                Assert.Equal(new[] { true }, freezes);
                Assert.True(waited.Elapsed >= TimeSpan.FromSeconds(0.25));
            }
        }

        private static void Show(ModelSettings settings, ILiveVisual visual)
        {
            var scanImage = new InterfaceDouble<IScanImage>().Answer("LiveVisual", visual).Object;
            settings.Services.RegisterService(typeof(IProbeManager), new InterfaceDouble<IProbeManager>().Answer("ScanImage", scanImage).Object);
        }
    }
}
