using System;
using System.Collections.Generic;
using System.Linq;
using Alsaren.Modules.PrintModule;
using Alsaren.Modules.SystemSettingModule.ViewModels.Pages;
using Alsaren.Modules.SystemSettingModule.ViewModels.Print;
using Alsaren.Modules.SystemSettingModule.ViewModels.Specials;
using Alsaren.Services.StorageVolumeService;
using Alsaren.Services.SystemServices;
using Alsaren.Tests.Models;
using Alsaren.Tests.SystemServices;
using Xunit;

namespace Alsaren.Tests.ViewModels
{
    /// <summary>
    /// A system-setting page has a control for each shipped setting and saves it; the about page shows its versions,
    /// and the print key's printer dialog follows the printers plugged in only while it is shown.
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

        [Fact]
        public void TheClosedPrinterDialogLetsGoOfThePrinterChangesAndTakesThemAgainWhenShown()
        {
            using (var settings = new ModelSettings())
            {
                var handlers = new List<Delegate>();
                settings.Services.RegisterService(typeof(IDeviceManager), new InterfaceDouble<IDeviceManager>()
                    .Answer("add_PrinterChanged", args => { handlers.Add((Delegate)args[0]); return null; })
                    .Answer("remove_PrinterChanged", args => { handlers.Remove((Delegate)args[0]); return null; }).Object);
                settings.Services.RegisterService(typeof(IPrintService), new InterfaceDouble<IPrintService>().Object);
                var dialog = new PrinterSettingsViewModel();

                // the UI service shows the dialog, closes it, and shows it again from the print key's details
                dialog.OnActive();
                Assert.Single(handlers);
                dialog.OnDeActive();
                Assert.Empty(handlers);
                dialog.OnActive();
                Assert.Single(handlers);
            }
        }
    }
}
