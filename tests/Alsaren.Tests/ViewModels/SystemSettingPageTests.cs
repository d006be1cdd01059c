using System.Linq;
using Alsaren.Modules.SystemSettingModule.ViewModels.Pages;
using Alsaren.Modules.SystemSettingModule.ViewModels.Specials;
using Alsaren.Services.SystemServices;
using Alsaren.Tests.Models;
using Alsaren.Tests.SystemServices;
using Xunit;

namespace Alsaren.Tests.ViewModels
{
    /// <summary>
    /// A system-setting page has a control for each shipped setting and saves it; the about page shows its versions.
    /// </summary>
    [Collection("Foundation statics")]
    public class SystemSettingPageTests
    {
        [Fact]
        public void EveryControlOfTheMeasurePageHasItsShippedSettingAndSavesIt()
        {
            using (var settings = new ModelSettings())
            using (var shipped = new ShippedSettings(settings))
            {
                var page = new MeasurementSettingsViewModel("Measure", null);
                // Each setting control is enabled only when its setting is there (the OB tables entry opens a window).
                var disabled = page.GroupViewModels.SelectMany(x => x.Parameters)
                    .Where(x => !x.IsEnabled && !(x is UserDefinedOBTableNavigateViewModel)).Select(x => x.Name);
                Assert.Equal(new string[0], disabled);

                page.ResultWindowPosition.Index = page.ResultWindowPosition.Values.IndexOf("RB");
                Assert.True(page.Save());
                Assert.Equal("RB", shipped.Manager.Parameters["Location"].GetAsString());
            }
        }

        [Fact]
        public void TheAboutPageShowsItsVersionsWithoutAProbeManager()
        {
            using (var settings = new ModelSettings())
            using (var shipped = new ShippedSettings(settings))
            {
                settings.Services.RegisterService(typeof(ILicenseManager), new InterfaceDouble<ILicenseManager>().Answer("DongleId", "D-1").Object);

                var page = new AboutSettingsViewModel("About", null);

                Assert.Equal("D-1", page.DongleId.Value);
                Assert.True(string.IsNullOrEmpty(page.ProbeIpn.Value));
            }
        }
    }
}
