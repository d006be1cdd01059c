using System;
using System.Collections.Generic;
using Alsaren.Infrastructure.Enums;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Visuals;
using Alsaren.Modules.CommentModule;
using Alsaren.Modules.ProbApplicationModule;
using Alsaren.Modules.TouchPanelModule;
using Alsaren.Services.InputServices.CustomEventArgs;
using Alsaren.Services.SystemServices;
using Alsaren.Tests.Models;
using Xunit;

namespace Alsaren.Tests.TouchPanel
{
    /// <summary>
    /// The touch panel's command buttons and its spin buttons, as the workstation starts them.
    /// </summary>
    [Collection("Foundation statics")]
    public class TouchPanelCommandsTests : IDisposable
    {
        private readonly ModelSettings _settings = new ModelSettings();
        private readonly List<string> _calls = new List<string>();

        public void Dispose() => _settings.Dispose();

        private UniversalCommands CreateCommands()
        {
            var liveVisual = new InterfaceDouble<ILiveVisual>()
                .Answer("set_Freezed", args => { _calls.Add("Freeze " + args[0]); return null; }).Object;
            var scanImage = new InterfaceDouble<IScanImage>().Answer("LiveVisual", liveVisual).Object;
            var services = _settings.Services;
            services.RegisterService(typeof(IProbeManager), new InterfaceDouble<IProbeManager>().Answer("ScanImage", scanImage).Object);
            services.RegisterService(typeof(IProbeService), new InterfaceDouble<IProbeService>()
                .Answer("ShowProbeApplication", true)
                .Answer("ChooseProbeAndApp", args => { _calls.Add("ProbeAndApp"); return null; }).Object);
            services.RegisterService(typeof(ISystemSettingManager), new InterfaceDouble<ISystemSettingManager>()
                .Answer("ShowSystemSettingWindow", args => { _calls.Add("SystemSettingWindow"); return null; }).Object);
            services.RegisterService(typeof(ICommentManager), new InterfaceDouble<ICommentManager>()
                .Answer("DoComment", args => { _calls.Add("Comment"); return null; }).Object);
            return new UniversalCommands();
        }

        [Fact]
        public void WithoutTheDatabaseOnlyThePatientButtonsAreOffAndTheOthersOpenTheirJobs()
        {
            var commands = CreateCommands();

            // no SQL server here: the buttons that make, store or end patient records are off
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

            Assert.Equal(new[] { "Freeze True", "SystemSettingWindow", "ProbeAndApp", "Comment" }, _calls);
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
    }
}
