/*
 * Starts the shipped workstation for each test and then calls the probe manager's PostInitialize
 * so that a live visual with a probe exists. The helpers read that live visual, an available mode
 * by name, and its tissue depth, with −1 when the depth is missing. The tests check the default
 * modes and depth, a chosen application, mode switching from the touch panel's ModesContainer and
 * from keyboard keys, a saved preset read back on reset, the stepping of mode page controls and
 * rotaries, and the overlays each visual area carries.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Alsaren.DataManager.Infrastructure;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.Interfaces;
using Alsaren.Mode.Interfaces.ProbeAndApplications;
using Alsaren.Models.Adorners.CenterLines;
using Alsaren.Models.Adorners.Rois;
using Alsaren.Models.Adorners.ScaleBars;
using Alsaren.Models.Adorners.TgcBars;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Adorners;
using Alsaren.Models.Base.Modes;
using Alsaren.Models.Base.ProbeAndApplications;
using Alsaren.Models.Base.VisualAreas;
using Alsaren.Models.Base.Visuals;
using Alsaren.Modules.ProbApplicationModule;
using Alsaren.Modules.TouchPanelModule.ModeViewModels;
using Alsaren.Presentation.Shell.Startup;
using Alsaren.Services.InputServices;
using Alsaren.Tests.Foundation;
using HardKeyboardAdapter;
using Xunit;

namespace Alsaren.Tests.Scanning
{
    /// <summary>
    /// Scanning from the workstation's start with the shipped settings (bin\ with etc\ beside it,
    /// the user folder beside them): the acquisition stand-in polls its probe ports once the
    /// services are started (the probe manager's PostInitialize).
    /// </summary>
    [Collection("Foundation statics")]
    public class ScanningTests : IDisposable
    {
        private readonly ShippedStart _shipped = new ShippedStart();
        private readonly IProbeManager _manager;

        public ScanningTests()
        {
            // Start must come first, because the probe manager is looked up in the registry that
            // the start installs.
            _shipped.Start();
            _manager = ServiceManager.Instance.GetService<IProbeManager>();
            ((IPostInitialize)_manager).PostInitialize();
        }

        public void Dispose()
        {
            _shipped.Dispose();
        }

        /// <summary>
        /// Read through the manager on every use rather than stored in a field.
        /// </summary>
        private ILiveVisual Live => _manager.ScanImage.LiveVisual;

        /// <summary>
        /// Single throws if the name is missing or appears more than once among the available
        /// modes.
        /// </summary>
        private IMode Mode(string name) => Live.AvailableModes.Single(x => x.Name == name);

        /// <summary>
        /// The −1 fallback makes a missing depth fail the depth checks visibly instead of reading
        /// as 0.
        /// </summary>
        private float Depth() => Live.Tissue.GetParameterValue(Alsaren.DataManager.Infrastructure.RecordParams.Depth, -1f);

        [Fact]
        public void TheVisualsModesAreTheProbesForItsApplicationWithBWorking()
        {
            // The product's modes the probe scans (C5-2 has no elasto), made for its application.
            Assert.Equal(new[] { "B", "TM", "CFI", "PDI", "PWD" }, Live.AvailableModes.Select(x => x.Name));
            // The default application is Abd, with only B working and the tissue mode active, at a
            // depth of 8.
            Assert.Equal("Abd", Live.Probe.Application.Id);
            Assert.Equal(new[] { "B" }, Live.WorkingModes.Select(x => x.Name));
            Assert.Same(Live.Tissue, Live.ActiveMode);
            Assert.Equal(8f, Depth());
        }

        [Fact]
        public void AChosenApplicationGivesTheVisualModesMadeForIt()
        {
            // Slot 0's application is set to Kidney from the ABD category, and ForceActive applies
            // it, so the live visual takes Kidney's factory values.
            var slot = _manager.ProbeSlots[0];
            slot.Application = slot.CategoryInfos.Single(x => x.Id == "ABD").Applications.Single(x => x.Id == "Kidney");
            slot.ForceActive();

            Assert.Equal("Kidney", Live.Probe.Application.Id);
            Assert.Equal(new[] { "B" }, Live.WorkingModes.Select(x => x.Name));
            // the Kidney application's factory depth
            Assert.Equal(12f, Depth());
        }

        [Fact]
        public void AModeSwitchedToShowsItsPageAndTakesThePlaceOfTheModeOfItsKind()
        {
            // The panel is initialized and activated before any mode changes, so it follows them,
            // and the tissue page starts active.
            var panel = new ModesContainer();
            panel.Initialize(_manager);
            panel.IsActive = true;
            Assert.True(panel.Items.Single(x => x.GetType() == typeof(TissueViewModel)).IsActive);

            // Making CFI visible sets the flow page to CFI and activates that page.
            Mode("CFI").Visible = true;
            var flow = panel.Items.Single(x => x.GetType() == typeof(FlowViewModel));
            Assert.Same(Mode("CFI"), flow.Mode);
            Assert.True(flow.IsActive);

            // PDI is of the same kind as CFI, so it replaces CFI: the working modes become B and
            // PDI, and the flow page and the active mode both become PDI.
            Mode("PDI").Visible = true;
            Assert.Equal(new[] { "B", "PDI" }, Live.WorkingModes.Select(x => x.Name));
            Assert.Same(Mode("PDI"), flow.Mode);
            Assert.Same(Mode("PDI"), Live.ActiveMode);
        }

        [Fact]
        public void AModeKeyPressedOnTheKeyboardSwitchesTheWorkingMode()
        {
            // Only the construction is needed here, because the key reports below go through
            // HardkeyboardImpl.Current.
            new HardkeyboardServiceImpl();

            // One press of the CF key adds CFI to B.
            HardkeyboardImpl.Current.ReportKey(ManagedParamIds.KeyboardCF, 1);
            Assert.Equal(new[] { "B", "CFI" }, Live.WorkingModes.Select(x => x.Name));
            // B also goes back from a replayed image to the live one
            var file = Path.Combine(_shipped.Root, "A.vrd");
            File.WriteAllText(file, "pixels");
            // Replaying the written file makes a replay visual active, which the next assertion
            // checks.
            _manager.ScanImage.ReplayClipImages(null, "image", new[] { new ReplayFileInfo(ReferenceAreaEnum.A, file) }, MultiDisplayFormatEnum.Single, ReferenceAreaEnum.A);
            Assert.NotSame(Live, _manager.ScanImage.ActiveVisual);
            // The B key brings back the live visual and leaves B as its only working mode.
            HardkeyboardImpl.Current.ReportKey(ManagedParamIds.KeyboardB, 1);
            Assert.Equal(new[] { "B" }, Live.WorkingModes.Select(x => x.Name));
            Assert.Same(Live, _manager.ScanImage.ActiveVisual);
        }

        [Fact]
        public void APresetSavedIsReadBackWhenTheApplicationsPresetIsReset()
        {
            // Depth 14 is saved into Abd's preset with Har as the boot scan mode, and then changed
            // to 4, so that the reset has to read 14 back from the saved preset.
            Live.Tissue.Parameters.TryGetItem(Alsaren.DataManager.Infrastructure.RecordParams.Depth).SetFromString("14");
            ServiceManager.Instance.GetService<IParametersService>()
                .SaveApplicationParameters(new ParamsApplicationContext("Abd", "Abd", SystemBootupScanModes.Har));
            Live.Tissue.Parameters.TryGetItem(Alsaren.DataManager.Infrastructure.RecordParams.Depth).SetFromString("4");

            ServiceManager.Instance.GetService<IProbeService>().ResetApplicationPreset();

            Assert.Equal(14f, Depth());
            Assert.Equal(SystemBootupScanModes.Har, Live.BootupScanMode);
        }

        [Fact]
        public void TheModePagesControlsAreEnabledAndStepTheirModesParameters()
        {
            // The panel is activated first so that each page follows its mode as the mode is made
            // visible.
            var panel = new ModesContainer();
            panel.Initialize(_manager);
            panel.IsActive = true;
            var keyboard = new HardkeyboardServiceImpl();
            float Value(string mode, RecordParams id) => Mode(mode).GetParameterValue(id, -1f);
            // For each page: show the mode, find its page, check that every control except Angle
            // and AudioVolume is enabled, step one control's index by 1, and expect the mode's
            // parameter to reach the given value, for example VFusion 1 or PRF 5.
            void Page(Type page, string mode, string control, RecordParams id, float stepped)
            {
                Mode(mode).Visible = true;
                var model = panel.Items.Single(x => x.GetType() == page);
                Assert.Same(Mode(mode), model.Mode);
                // the M page always disables its Angle; the audio volume sets the Windows mixer, which Mono has not
                Assert.Empty(model.Paras.Where(x => !x.IsEnabled && x.Name != "Angle" && x.Name != "AudioVolume").Select(x => x.Name));
                model.Paras[control].Index += 1;
                Assert.Equal(stepped, Value(mode, id));
            }

            Page(typeof(TissueViewModel), "B", "VFusion", RecordParams.VFusion, 1f);
            Page(typeof(FlowViewModel), "CFI", "PRF", RecordParams.PRF, 5f);
            Page(typeof(DopplerViewModel), "PWD", "SampleVolume", RecordParams.SampleVolume, 3f);
            // Gains are read before the rotaries turn. Each step of +1 must add exactly 1, so a
            // gain g becomes g + 1 for CFI through ROTORY_CFM and for PWD through ROTORY_PW.
            var gains = new[] { Value("CFI", RecordParams.Gain), Value("PWD", RecordParams.Gain) };
            keyboard.Rotate(SpecialKeyId.ROTORY_CFM, 1);
            keyboard.Rotate(SpecialKeyId.ROTORY_PW, 1);
            Assert.Equal(new[] { gains[0] + 1, gains[1] + 1 }, new[] { Value("CFI", RecordParams.Gain), Value("PWD", RecordParams.Gain) });
            // The TM page is checked after the rotaries, and its sweep speed steps to 4.
            Page(typeof(MModeViewModel), "TM", "SweepSpeed", RecordParams.PNL_SWEEPSPEED, 4f);
        }

        [Fact]
        public void TheVisualsAreasCarryTheirOverlays()
        {
            // The primary tissue area holds one scale bar, a TGC bar and a center line, and its
            // flow and time-motion areas each hold their own overlay.
            var live = Live.PrimaryTissueArea;
            var tissue = ((IVisualArea)live).Accessories;
            Assert.Single(tissue.OfType<TissueScaleBar>());
            // the TGC bar shows the gains of the live visual's TGC (which the keyboard's sliders set)
            Live.TGC.SetFromString("40,50,60");
            Assert.Equal(new[] { 40.0, 50.0, 60.0 }, tissue.OfType<TgcBar>().Single().ValuesCollection);
            var centerLine = tissue.OfType<CenterLine>().Single();
            Assert.Single(((IVisualArea)live.FlowArea).Accessories.OfType<ConvexRoi>());
            Assert.Single(((IVisualArea)live.TimeMotionArea).Accessories.OfType<TimeMotionTimeScaleBar>());

            // The center line stays hidden until the CenterLine function is made visible.
            Assert.False(centerLine.IsVisible);
            ((CenterLineFunction)Live.SupportedFunctions["CenterLine"]).Visible = true;
            Assert.True(centerLine.IsVisible);
        }
    }
}
