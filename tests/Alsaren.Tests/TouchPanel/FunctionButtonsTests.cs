using System;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Enums;
using Alsaren.Models.Adorners.CenterLines;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Modes;
using Alsaren.Models.Base.Utilities;
using Alsaren.Models.Base.Visuals;
using Alsaren.Models.Functions;
using Alsaren.Models.SpecificImpl.Functions;
using Alsaren.Models.TView;
using Alsaren.Modules.ProbApplicationModule;
using Alsaren.Modules.TouchPanelModule.ModeViewModels;
using Alsaren.Tests.Models;
using Xunit;

namespace Alsaren.Tests.TouchPanel
{
    /// <summary>
    /// The touch panel's function buttons over the live visual's functions, as the modes container
    /// binds them when it is initialized with the probe manager.
    /// </summary>
    [Collection("Foundation statics")]
    public class FunctionButtonsTests : IDisposable
    {
        private readonly ModelSettings _settings = new ModelSettings();

        public void Dispose() => _settings.Dispose();

        [Fact]
        public void TheButtonsSwitchTheLiveVisualsFunctionsAndHideForAFunctionItLacks()
        {
            var functions = new NamedList<IFunction>();
            var live = new InterfaceDouble<ILiveVisual>().Answer("SupportedFunctions", functions)
                .Answer("WorkingModes", new NotificationList<IMode>()).Object;
            var visualState = new VisualStateFunction(live);
            var centerLine = new CenterLineFunction(live);
            var biopsy = new BiopsyFunction(live);
            functions.Add(visualState);
            functions.Add(centerLine);
            functions.Add(new TViewFunction(live));
            functions.Add(biopsy);
            var layout = new InterfaceDouble<ILayoutSchema>().Answer("FullScreenFunction", new InterfaceDouble<IFullScreenFunction>().Object).Object;
            var scanImage = new InterfaceDouble<IScanImage>().Answer("LiveVisual", live).Answer("ActiveVisual", live)
                .Answer("LayoutSchema", layout)
                .Answer("CurrentVisuals", new NotificationDictionary<ReferenceAreaEnum, IVisual>((area, oldVisual, newVisual) => { })).Object;
            var manager = new InterfaceDouble<IProbeManager>().Answer("ScanImage", scanImage).Object;
            _settings.Services.RegisterService(typeof(IProbeManager), manager);
            _settings.Services.RegisterService(typeof(IProbeService), new InterfaceDouble<IProbeService>().Object);

            var container = new ButtonsOnlyContainer();
            container.Initialize(manager);
            var buttons = container.Funtions;

            buttons["Duplex"].Index = 1;
            Assert.True(visualState.DuplexOrTriplex);
            visualState.DuplexOrTriplex = false;
            Assert.Equal(0, buttons["Duplex"].Index);

            Assert.True(buttons["CenterLine"].IsEnabled);
            centerLine.IsAvailable = false;
            Assert.False(buttons["CenterLine"].IsEnabled);

            Assert.False(buttons["Biopsy"].IsVisible);
            biopsy.UpdateBiopsies("Guide", new[] { "A", "B", "C" });
            Assert.True(buttons["Biopsy"].IsVisible);
            buttons["Biopsy"].Index = 3; // past the last guide: back to the first
            Assert.Equal("A", biopsy.CurrentBiopsy);
            buttons["Biopsy"].Index = -1;
            Assert.Equal("C", biopsy.CurrentBiopsy);

            // no ECG function on this visual: its button stays hidden
            Assert.False(buttons["ECG"].IsVisible);
        }

        /// <summary>The container without its mode pages (they read the system settings, not set up here).</summary>
        private class ButtonsOnlyContainer : ModesContainer
        {
            protected override void GenerateSupportedModeViewModels()
            {
            }
        }
    }
}
