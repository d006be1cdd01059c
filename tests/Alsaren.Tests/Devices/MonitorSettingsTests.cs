/*
 * Checks how MonitorBacklightHelper loads and saves backlight values, and that MccsUtility skips
 * monitors listed as lacking DDC/CI. Each test sets settings and temporary files inside a
 * ModelSettings scope that is disposed at the end. Start builds a new helper for each call, so
 * every call reads the backlight file again the way a fresh program start does, and one test
 * resets MccsUtility's cached list for the same reason.
 */
using System;
using System.IO;
using System.Reflection;
using Alsaren.Infrastructure.DataTypes;
using Alsaren.Services.StorageVolumeService.Mccs;
using Alsaren.Services.StorageVolumeService.Utilities;
using Alsaren.Tests.Models;
using Xunit;

namespace Alsaren.Tests.Devices
{
    /// <summary>
    /// The monitor settings: the backlight values the system settings window saves and the next
    /// start loads, and which monitors are asked over DDC/CI.
    /// </summary>
    [Collection("Foundation statics")]
    public class MonitorSettingsTests
    {
        /// <summary>A start of the program: the helper reads the backlight file once, as Instance does.</summary>
        private static MonitorBacklightHelper Start()
        {
            // The true argument lets Activator call the non-public parameterless constructor,
            // giving a new helper instead of the shared Instance.
            return (MonitorBacklightHelper)Activator.CreateInstance(typeof(MonitorBacklightHelper), true);
        }

        [Fact]
        public void TheBacklightSavedInTheSettingsIsWhatTheNextStartSetsAndTheProductDefaultsFillTheRest()
        {
            using (var settings = new ModelSettings())
            {
                // Set returns the settings, so the calls chain; the backlight file path is set but
                // the file does not exist yet, and the product default is 60.
                settings.Set("PathManager", "BacklightInfo", Path.Combine(settings.Root, "BacklightInfo.ini"))
                    .Set("Product-GeneralSpecification", "MainMonitorBacklight", "60");
                var first = Start();
                // With no file the helper has no value and the primary current value comes from
                // the product default of 60.
                Assert.False(first.HasValue);
                Assert.Equal(60, first.PrimaryMonitorBacklight.CurrentValue);

                // Changing the primary value and saving writes the file the next Start reads.
                first[MonitorBacklightHelper.PrimaryMonitorKey].CurrentValue = 40;
                first.Save();

                var next = Start();
                Assert.True(next.HasValue);
                Assert.Equal(40, next.PrimaryMonitorBacklight.CurrentValue);
                Assert.Equal(60, next.PrimaryMonitorBacklight.DefaultValue);
                // Nothing set the secondary monitor's value, and it comes out as 75.
                Assert.Equal(75, next.SecondaryMonitorBacklight.CurrentValue);
            }
        }

        [Fact]
        public void AFileSectionOfAnotherMonitorIsAddedAndAnUnreadableOneLeavesItsMonitorAtTheDefault()
        {
            using (var settings = new ModelSettings())
            {
                // The primary section's current value is not a number, and a third monitor's
                // section appears that no default covers.
                var file = settings.Write("BacklightInfo.ini",
                    "[PrimaryMonitor]\n  DefaultBackLight = 70\n  CurrentBackLight = bright\n\n" +
                    "[ThirdMonitor]\n  DefaultBackLight = 50\n  CurrentBackLight = 30\n");
                settings.Set("PathManager", "BacklightInfo", file);

                var helper = Start();

                Assert.True(helper.HasValue);
                Assert.Equal(30, helper["ThirdMonitor"].CurrentValue);
                // The primary stays at 75, not the section's 70, so the whole unreadable section
                // is dropped; the third monitor's section is still added.
                Assert.Equal(75, helper.PrimaryMonitorBacklight.CurrentValue);
                // A monitor with no section returns the shared MonitorBackLightValue.Empty
                // instance.
                Assert.Same(MonitorBackLightValue.Empty, helper["FourthMonitor"]);
            }
        }

        [Fact]
        public void AMonitorListedAsWithoutDdcciIsNotAskedAndSupportsNoGamma()
        {
            using (var settings = new ModelSettings())
            {
                // The setting is a JSON array of monitor friendly names.
                settings.Set("MonitorsWithoutDDCCI", "NoDDCCIMonitors", "[\"HP Z24\",\"DELL U2412M\"]");
                // The list is read once a run; this is a new run.
                typeof(MccsUtility).GetField("_igoreMonitorList", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
                // The friendly name matches an entry of the list just set.
                var device = new MonitorDevice(new CCDUtility.DisplayconfigTargetDeviceName { monitorFriendlyDeviceName = "DELL U2412M" },
                    true, MonitorType.TouchMonitor, new Int32Size(1920, 1080));
                // The device claims DDC/CI support, so only the list keeps it from being asked.
                device.PreferSetting = new DisplaySetting { SupportDDCCI = true };
                // Gamma, backlight and firmware are set beforehand so the assertions show
                // SupportGammaCapability overwrote them.
                var monitor = new MonitorInfo(device) { IsSupportGamma = true, IsSupportBacklight = true, FirmwareVersion = 3 };

                // Asking the monitor over DDC/CI would need dxva2, which is not here.
                Assert.False(MccsUtility.SupportGammaCapability(monitor));
                // The call also cleared backlight support and set the firmware version to -1.
                Assert.False(monitor.IsSupportBacklight);
                Assert.Equal(-1, monitor.FirmwareVersion);
            }
        }
    }
}
