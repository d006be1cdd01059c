/*
 * Runs the Bootstrapper against a temporary root with a bin folder and a copy of the built etc
 * folder. It then asks the render service's AdornerFactory what it makes for a TissueScaleBar. The
 * answer must be a ScaleBarViewModel around that same bar, the template key ScaleBarTemplate, and
 * no whole-visual view model. Dispose restores both thread cultures and deletes the temporary
 * root.
 */
using System;
using System.Globalization;
using System.Threading;
using System.IO;
using System.Linq;
using Alsaren.Infrastructure;
using Alsaren.Models.Adorners.ScaleBars;
using Alsaren.Modules.RenderModule;
using Alsaren.Modules.RenderModule.View.Adorners.ScaleBars;
using Alsaren.Presentation.Shell.Startup;
using Alsaren.Tests.Foundation;
using Xunit;

namespace Alsaren.Tests.Render
{
    /// <summary>
    /// The overlays' registration (AdornerConfiguration) as the workstation's start runs it.
    /// </summary>
    [Collection("Foundation statics")]
    public class AdornerConfigurationTests : IDisposable
    {
        /// <summary>
        /// A GUID in the name keeps each run's root separate. The folder itself is created only
        /// inside the test.
        /// </summary>
        private readonly string _root = Path.Combine(Path.GetTempPath(), "alsaren-adorners-" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// Both cultures are captured before the test sets en-US, so Dispose can restore them.
        /// </summary>
        private readonly CultureInfo _culture = Thread.CurrentThread.CurrentCulture;
        private readonly CultureInfo _uiCulture = Thread.CurrentThread.CurrentUICulture;

        public void Dispose()
        {
            Thread.CurrentThread.CurrentCulture = _culture;
            Thread.CurrentThread.CurrentUICulture = _uiCulture;
            Directory.Delete(_root, true);
        }

        /// <summary>
        /// Copies files first and then recurses into each subfolder. File.Copy does not overwrite,
        /// so the target tree is expected to be fresh.
        /// </summary>
        private static void Copy(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (var file in Directory.GetFiles(from)) File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
            foreach (var directory in Directory.GetDirectories(from)) Copy(directory, Path.Combine(to, Path.GetFileName(directory)));
        }

        [Fact]
        public void AfterTheStartAScaleBarOfAVisualAreaGetsItsViewModelAndTemplateKey()
        {
            FoundationSetup.Run();
            // The workstation runs in a named culture (the system settings set its date format).
            Thread.CurrentThread.CurrentCulture = Thread.CurrentThread.CurrentUICulture = new CultureInfo("en-US");
            Directory.CreateDirectory(Path.Combine(_root, "bin"));
            // The built etc folder sits one level above the test's base directory. The copy places
            // it beside the temporary bin that the Bootstrapper is given.
            Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "etc"), Path.Combine(_root, "etc"));
            // No extra service registrations are passed, so only the start's own services are
            // installed.
            new Bootstrapper(Path.Combine(_root, "bin")).Start(Enumerable.Empty<ServiceRegistration>());
            var factory = ServiceManager.Instance.GetService<IRenderService>().AdornerFactory;

            var scaleBar = new TissueScaleBar();
            // Only the scale bar is given, and both other arguments are null.
            var viewModel = factory.CreateVisualAreaAdornerViewModel(scaleBar, null, null);

            Assert.Same(scaleBar, Assert.IsType<ScaleBarViewModel>(viewModel).Adorner);
            Assert.Equal("ScaleBarTemplate", factory.SelectTemplate(scaleBar));
            // A scale bar is drawn over a view port, not over the whole visual.
            Assert.Null(factory.CreateVisualAdornerViewModel(scaleBar, null));
        }
    }
}
