using System;
using System.Collections.Generic;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.Interfaces;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Modes;
using Alsaren.Models.Base.Visuals;
using Alsaren.Models.SpecificImpl.Modes;
using Alsaren.Modules.ArchiveModule;
using Alsaren.Modules.CommentModule;
using Alsaren.Modules.ProbApplicationModule;
using Alsaren.Modules.TouchPanelModule;
using Alsaren.Modules.TouchPanelModule.Speech.SpeechAction;
using Alsaren.Services.InputServices;
using Alsaren.Services.InputServices.CustomEventArgs;
using Alsaren.Services.SystemServices;
using Alsaren.Tests.Foundation;
using Alsaren.Tests.Models;
using Xunit;

namespace Alsaren.Tests.TouchPanel
{
    /// <summary>
    /// The touch panel's command buttons over the services of the workstation's start, its spin buttons, and the speech
    /// mode commands, which press the mode keys of the active image.
    /// The probe service, the system settings and the comment manager are doubled where their buttons open a
    /// window: they open it through IUiService, whose interface Mono can't load (PresentationFramework's Window).
    /// </summary>
    [Collection("Foundation statics")]
    public class TouchPanelCommandsTests : IDisposable
    {
        private readonly ShippedStart _shipped = new ShippedStart();

        public void Dispose() => _shipped.Dispose();

        [Fact]
        public void WithoutTheDatabaseOnlyThePatientButtonsAreOffAndTheOthersOpenTheirJobs()
        {
            _shipped.Start();
            ((IPostInitialize)ServiceManager.Instance.GetService<IArchiveService>()).PostInitialize();
            var probeManager = ServiceManager.Instance.GetService<IProbeManager>();
            ((IPostInitialize)probeManager).PostInitialize();
            var liveVisual = probeManager.ScanImage.LiveVisual;
            liveVisual.Freezed = false;
            var calls = new List<string>();
            var services = ServiceManager.Instance;
            services.RegisterService(typeof(IProbeService), new InterfaceDouble<IProbeService>()
                .Answer("ShowProbeApplication", true)
                .Answer("ChooseProbeAndApp", args => { calls.Add("ProbeAndApp"); return null; }).Object);
            services.RegisterService(typeof(ISystemSettingManager), new InterfaceDouble<ISystemSettingManager>()
                .Answer("ShowSystemSettingWindow", args => { calls.Add("SystemSettingWindow " + liveVisual.Freezed); return null; }).Object);
            services.RegisterService(typeof(ICommentManager), new InterfaceDouble<ICommentManager>()
                .Answer("DoComment", args => { calls.Add("Comment"); return null; }).Object);
            var commands = new UniversalCommands();

            // the archive finds no SQL server here: the buttons that make, store or end patient records are off
            Assert.False(commands.NewPatient.IsEnabled);
            Assert.False(commands.Archieve.IsEnabled);
            Assert.False(commands.EndExam.IsEnabled);
            Assert.False(commands.Report.IsEnabled);
            Assert.False(commands.Measure.IsVisible);
            Assert.True(commands.ProbAndApp.IsVisible);

            commands.Archieve.Execute(null);
            commands.SysSetting.Execute(null);
            commands.ProbAndApp.Execute(null);
            commands.Comments.Execute(null);

            // The settings window opens on a frozen image.
            Assert.Equal(new[] { "SystemSettingWindow True", "ProbeAndApp", "Comment" }, calls);
        }

        [Fact]
        public void ASpinButtonStepsOnceWhenPressedAndReportsItsRelease()
        {
            var trigger = new RotarySoftTrigger(ManagedParamIds.Updown3);
            var pressed = new List<HardkeyboardEventArgs>();
            trigger.KeyboardUpdownKeyPressed += (sender, e) => pressed.Add(e);

            trigger.Handle(-1, true);
            trigger.Handle(-1, true); // held: the repeats are the trigger's timer's
            trigger.Handle(0, false);

            Assert.Equal(2, pressed.Count);
            Assert.Equal(ManagedParamIds.Updown3, pressed[0].Key);
            Assert.Equal(new[] { -1, 0 }, new[] { pressed[0].Value, pressed[1].Value });
            Assert.Equal(new[] { true, false }, new[] { pressed[0].KeyDown, pressed[1].KeyDown });
            Assert.Throws<ArgumentException>(() => trigger.Handle(2, true));
        }

        [Fact]
        public void TheSpokenHarmonicCommandKeepsHarmonicTissueOnUnderAColourFlow()
        {
            using (var settings = new ModelSettings())
            {
                var pressed = new List<ManagedParamIds>();
                var visual = new InterfaceDouble<IVisual>();
                visual.Answer("Tissue", new HarMode("Har", visual.Object, new InterfaceDouble<IModeMeta>().Object))
                    .Answer("Flow", new InterfaceDouble<IMode>().Object);
                var scanImage = new InterfaceDouble<IScanImage>().Answer("ActiveVisual", visual.Object).Object;
                settings.Services.RegisterService(typeof(IProbeManager), new InterfaceDouble<IProbeManager>().Answer("ScanImage", scanImage).Object);
                settings.Services.RegisterService(typeof(IHardkeyboardService), new InterfaceDouble<IHardkeyboardService>()
                    .Answer("ExecuteAction", args => { pressed.Add((ManagedParamIds)args[0]); return null; }).Object);

                // the HAR key toggles: pressed on harmonic tissue it would go back to B
                new ModeAction("HAR").ExcuteAction();

                Assert.Empty(pressed);
            }
        }
    }
}
