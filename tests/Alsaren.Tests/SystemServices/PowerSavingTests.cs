/*
 * Tests PowerSavingImpl's auto-freeze against the live visual of a started workstation. The
 * constructor starts the shipped settings, runs the probe manager's PostInitialize, unfreezes the
 * live visual and takes the power-saving service; Dispose ends the start. One test calls
 * AutoFreeze directly, another checks that a freeze made by the user adds no status text, and the
 * last shortens the time out and pumps the dispatcher until the freeze arrives.
 */
using System;
using System.Diagnostics;
using System.Windows.Threading;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Interfaces;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Parameters;
using Alsaren.Models.Base.Visuals;
using Alsaren.Services.SystemServices;
using Alsaren.Tests.Foundation;
using Xunit;

namespace Alsaren.Tests.SystemServices
{
    /// <summary>
    /// Auto-freeze power saving of the workstation's start on the live image of its probe manager (the probe
    /// manager's second step plugs the acquisition stand-in's probe into the first port).
    /// </summary>
    [Collection("Foundation statics")]
    public class PowerSavingTests : IDisposable
    {
        private readonly ShippedStart _shipped = new ShippedStart();
        private readonly ILiveVisual _liveVisual;
        private readonly PowerSavingImpl _powerSaving;

        public PowerSavingTests()
        {
            _shipped.Start();
            var probeManager = ServiceManager.Instance.GetService<IProbeManager>();
            ((IPostInitialize)probeManager).PostInitialize();
            _liveVisual = probeManager.ScanImage.LiveVisual;
            // Starting unfrozen means each freeze a test sees comes from AutoFreeze or from the
            // test's own assignment.
            _liveVisual.Freezed = false;
            _powerSaving = (PowerSavingImpl)ServiceManager.Instance.GetService<IPowerSaving>();
        }

        public void Dispose() => _shipped.Dispose();

        [Fact]
        public void AutoFreezeFreezesTheLiveImageOncePerSavingAndAgainAfterARestore()
        {
            _powerSaving.AutoFreeze(true);
            Assert.True(_liveVisual.Freezed);

            _liveVisual.Freezed = false;
            // With no AutoFreeze(false) in between, a second AutoFreeze(true) leaves the unfrozen
            // image live: there is one freeze per saving period.
            _powerSaving.AutoFreeze(true);
            Assert.False(_liveVisual.Freezed);

            // AutoFreeze(false) ends the period, so the next AutoFreeze(true) freezes again.
            _powerSaving.AutoFreeze(false);
            _powerSaving.AutoFreeze(true);
            Assert.True(_liveVisual.Freezed);
        }

        [Fact]
        public void AnImageTheUserFrozeIsNotFrozenAgain()
        {
            _liveVisual.Freezed = true;

            _powerSaving.AutoFreeze(true);

            // Only a freeze of its own shows the auto-freeze message.
            Assert.Null(ServiceManager.Instance.GetService<IStatusInfoDisplay>().StatusText);
        }

        [Fact]
        public void ALiveImageLeftIdleForTheAutoFreezeTimeOutFreezes()
        {
            // The setting's time out, shortened to 0.005 minutes (0.3 s) from the settings page's shortest, 5.
            var settings = ServiceManager.Instance.GetService<ISystemSettingManager>();
            ((StringParameter)settings.Parameters["AutoFreezeTimeOut"]).Value = "0.005";
            // Called after the new time out is written, so the service runs with 0.005 minutes.
            _powerSaving.PostInitialize();

            var waited = Stopwatch.StartNew();
            var frame = new DispatcherFrame();
            var poll = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(50) };
            // PushFrame runs a nested dispatcher loop until this 50 ms poll sets Continue to
            // false, once the visual is frozen or 10 seconds have passed, so a timer-driven freeze
            // can fire on this thread.
            poll.Tick += (sender, e) => frame.Continue = !_liveVisual.Freezed && waited.Elapsed < TimeSpan.FromSeconds(10);
            poll.Start();
            Dispatcher.PushFrame(frame);
            poll.Stop();

            Assert.True(_liveVisual.Freezed);
            // 0.005 minutes is 0.3 s; requiring at least 0.25 s shows the freeze waited for the
            // time out, with slack for timer resolution.
            Assert.True(waited.Elapsed >= TimeSpan.FromSeconds(0.25));
        }
    }
}
