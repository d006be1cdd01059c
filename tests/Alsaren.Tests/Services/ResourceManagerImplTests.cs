/*
 * Each test gets a throwaway workstation under the temp folder, with bin beside etc/Setup, and
 * checks what ResourceManagerImpl loads: ini files only, inline # comments stripped, typed reads
 * with defaults, product files layered by market, redirected product names, and files another
 * reader holds open. The constructor writes the fixture and Dispose deletes the whole root, so
 * each test starts from a fresh tree.
 */
using System;
using System.Diagnostics;
using System.IO;
using Alsaren.Services.ServiceManagerImpl;
using Alsaren.Tests.Foundation;
using Xunit;

namespace Alsaren.Tests.Services
{
    /// <summary>
    /// A workstation folder the way ResourceManagerImpl reads it: the program in bin, its settings
    /// in ..\etc\Setup.
    /// </summary>
    public class ResourceManagerImplTests : IDisposable
    {
        /// <summary>
        /// A new GUID per instance, and xUnit makes one instance per test, so tests do not share a
        /// folder.
        /// </summary>
        private readonly string _root = Path.Combine(Path.GetTempPath(), "alsaren-res-" + Guid.NewGuid().ToString("N"));
        private readonly string _bin;

        public ResourceManagerImplTests()
        {
            FoundationSetup.Run();
            _bin = Path.Combine(_root, "bin");
            Directory.CreateDirectory(_bin);
            Directory.CreateDirectory(Path.Combine(_root, "etc", "Setup"));
            // Keys are written with and without spaces around "=", and one carries a # comment, so
            // the reader must trim both.
            Write("etc/Setup/AppSetting.ini", "[Status]\nMaxDisplayedTimeForText = 7\n[Wizard]\nAutoCloseTimeout=3 # seconds\nShowCancel = 1\n");
            // A .txt file with a clashing Status value and a Notes section, which must not be
            // loaded.
            Write("etc/Setup/notes.txt", "[Status]\nMaxDisplayedTimeForText = 99\n[Notes]\nA = 1\n");
        }

        public void Dispose()
        {
            Directory.Delete(_root, true);
        }

        private void Write(string path, string text)
        {
            var file = Path.Combine(_root, path);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, text);
        }

        [Fact]
        public void LoadsTheIniSettingsAtStartAndIgnoresOtherFiles()
        {
            var watch = Stopwatch.StartNew();
            var manager = new ResourceManagerImpl(_bin);
            Assert.True(watch.Elapsed < TimeSpan.FromSeconds(10));

            // Status gives 7 over the default 5; Notes falling back to "none" shows notes.txt was
            // skipped, and Wizard counting two keys with AutoCloseTimeout "3" shows the comment
            // was dropped.
            Assert.Equal(7, manager.GetValue("Status", "MaxDisplayedTimeForText", 5));
            Assert.Equal("3", manager.AppSettings("Wizard", "AutoCloseTimeout", "1"));
            Assert.True(manager.GetValue("Wizard", "ShowCancel", false));
            Assert.Equal("none", manager.AppSettings("Notes", "A", "none"));
            Assert.Equal(2, manager.AppSetting("Wizard").Count);
        }

        [Fact]
        public void ProductFilesOfDeeperMarketsWinAndAProductCanBeRedirected()
        {
            // Redirect.ini maps the product name Old to P1, so loading "Old" reads the P1.ini
            // files.
            Write("etc/Setup/Redirect.ini", "[RedirectProducts]\nOld = P1\n");
            Write("products/P1.ini", "[Product]\nName = base\nDepth = 1\n");
            Write("products/EU/P1.ini", "[Product]\nDepth = 2\n");
            var manager = new ResourceManagerImpl(_bin);
            var products = Path.Combine(_root, "products");

            // Name comes only from the base P1.ini, while the EU file's Depth 2 overrides 1; an
            // unmapped name throws NotSupportedException.
            manager.RecurrenceLoadProducts(products, "\\EU", "Old");

            Assert.Equal("base", manager.AppSettings("Product", "Name", null));
            Assert.Equal(2, manager.GetValue("Product", "Depth", 0));
            Assert.Throws<NotSupportedException>(() => manager.RecurrenceLoadProducts(products, "\\EU", "Missing"));
        }

        [Fact]
        public void SettingsThatMayOnlyBeReadAreLoaded()
        {
            // Another reader holds the settings open and lets others only read them (as root here,
            // a read-only file would not refuse writing).
            Write("products/P1.ini", "[Product]\nName = base\n");
            // FileShare.Read lets the manager open these files only if it asks for read access
            // alone.
            using (new FileStream(Path.Combine(_root, "etc", "Setup", "AppSetting.ini"), FileMode.Open, FileAccess.Read, FileShare.Read))
            using (new FileStream(Path.Combine(_root, "products", "P1.ini"), FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                var manager = new ResourceManagerImpl(_bin);
                manager.RecurrenceLoadProducts(Path.Combine(_root, "products"), "", "P1");

                Assert.Equal(7, manager.GetValue("Status", "MaxDisplayedTimeForText", 5));
                Assert.Equal("base", manager.AppSettings("Product", "Name", null));
            }
        }
    }
}
