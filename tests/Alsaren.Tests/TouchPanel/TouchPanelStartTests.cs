using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Alsaren.Infrastructure;
using Alsaren.Models.Base;
using Alsaren.Models.SpecificImpl.Functions;
using Alsaren.Models.TView;
using Alsaren.Modules.TouchPanelModule.ModeViewModels;
using Alsaren.Presentation.Shell.Startup;
using Alsaren.Tests.Foundation;
using Xunit;

namespace Alsaren.Tests.TouchPanel
{
    /// <summary>
    /// The touch panel over the probe manager the workstation's start makes (bin\ with the shipped etc\ beside it).
    /// </summary>
    [Collection("Foundation statics")]
    public class TouchPanelStartTests : IDisposable
    {
        private readonly string _root = Path.Combine(Path.GetTempPath(), "alsaren-panel-" + Guid.NewGuid().ToString("N"));
        private readonly CultureInfo _culture = Thread.CurrentThread.CurrentCulture;
        private readonly CultureInfo _uiCulture = Thread.CurrentThread.CurrentUICulture;

        public TouchPanelStartTests()
        {
            FoundationSetup.Run();
            Thread.CurrentThread.CurrentCulture = Thread.CurrentThread.CurrentUICulture = new CultureInfo("en-US");
            Directory.CreateDirectory(Path.Combine(_root, "bin"));
            var etc = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "etc");
            foreach (var file in Directory.GetFiles(etc, "*", SearchOption.AllDirectories))
            {
                var target = Path.Combine(_root, "etc", file.Substring(etc.Length + 1));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target);
            }
        }

        public void Dispose()
        {
            Thread.CurrentThread.CurrentCulture = _culture;
            Thread.CurrentThread.CurrentUICulture = _uiCulture;
            Directory.Delete(_root, true);
        }

        [Fact]
        public void TheFunctionButtonsInitializeFromTheLiveVisualAndLayoutOfTheStartsProbeManager()
        {
            new Bootstrapper(Path.Combine(_root, "bin")).Start(Enumerable.Empty<ServiceRegistration>());
            var manager = ServiceManager.Instance.GetService<IProbeManager>();
            // the panel's Initialize hands the manager to its modes container (the panel itself needs WPF)
            var modes = new ModesContainer();

            modes.Initialize(manager);
            // the container registers the providers of its modes: the tissue page and the DICOM replay page among them
            Assert.Contains(modes.Items, x => x is TissueViewModel);
            Assert.Contains(modes.Items, x => x is Alsaren.Modules.Dicom.View.ViewModels.DicomViewModel);
            // and the pre-Doppler, tutorial, CBI and therapy pages (the zoom page holds WPF types: the start adds it)
            Assert.Contains(modes.Items, x => x is Alsaren.Modules.TouchPanelModule.Tutorials.TutorialsViewModel);
            Assert.Contains(modes.Items, x => x is Alsaren.Modules.CBI.View.CBIViewModel);
            // the start activates the panel: the pages follow the live image, whose missing probe hides the comments
            modes.IsActive = true;
            Assert.False(modes.UniversalCommands["Comments"].IsVisible);

            var buttons = modes.Funtions;
            buttons["Duplex"].Index = 1;
            Assert.True(((VisualStateFunction)manager.ScanImage.LiveVisual.SupportedFunctions["VisualStateFunction"]).DuplexOrTriplex);
            buttons["FullScreen"].Index = 1;
            Assert.True(manager.ScanImage.LayoutSchema.FullScreenFunction.FullScreen);
            // no probe plugged in: the frozen image's cine button and the biopsy guides stay hidden
            Assert.False(buttons["Cine/Single"].IsVisible);
            Assert.False(buttons["Biopsy"].IsVisible);
        }

        [Fact]
        public void EachTViewSwitchShowsTheStateOfItsOwnImage()
        {
            new Bootstrapper(Path.Combine(_root, "bin")).Start(Enumerable.Empty<ServiceRegistration>());
            var manager = ServiceManager.Instance.GetService<IProbeManager>();
            var modes = new ModesContainer();
            modes.Initialize(manager);
            var tView = (TViewFunction)manager.ScanImage.LiveVisual.SupportedFunctions["TViewFunction"];

            tView.TissueTViewOn = true;

            Assert.Equal("True", modes.Funtions["TissueTView"].Display);
            Assert.Equal("False", modes.Funtions["FlowTView"].Display);
        }
    }
}
