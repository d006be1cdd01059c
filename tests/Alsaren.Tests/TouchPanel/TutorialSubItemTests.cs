/*
 * Builds a scratch program tree in a temp folder, copying the built etc files and adding an empty
 * bin, then starts the bootstrapper on it. The test then fills a tutorial folder and checks what a
 * SubItemViewModel reads from it. The constructor sets the thread to en-US, and Dispose restores
 * the saved cultures and deletes the tree.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Alsaren.Mode.Interfaces.Tutorials;
using Alsaren.Presentation.Shell.Startup;
using Alsaren.Presentation.ViewModels.TouchPanel.Tutorials;
using Alsaren.Tests.Foundation;
using Xunit;

namespace Alsaren.Tests.TouchPanel
{
    /// <summary>
    /// A tutorial sub-item of the touch panel's tutorials page reads its folder's materials (by the file names the
    /// page knows) into 009's tutorial material, in the language the start's system settings hold.
    /// </summary>
    [Collection("Foundation statics")]
    public class TutorialSubItemTests : IDisposable
    {
        /// <summary>
        /// A fresh GUID in N format (no hyphens) gives each test instance its own tree, and Dispose
        /// removes the whole tree recursively.
        /// </summary>
        private readonly string _root = Path.Combine(Path.GetTempPath(), "alsaren-tutorial-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Field initializers run before the constructor body switches to en-US, so these hold the
        /// thread's earlier cultures for Dispose to put back.
        /// </summary>
        private readonly CultureInfo _culture = Thread.CurrentThread.CurrentCulture;
        private readonly CultureInfo _uiCulture = Thread.CurrentThread.CurrentUICulture;

        public TutorialSubItemTests()
        {
            FoundationSetup.Run();
            Thread.CurrentThread.CurrentCulture = Thread.CurrentThread.CurrentUICulture = new CultureInfo("en-US");
            Directory.CreateDirectory(Path.Combine(_root, "bin"));
            // The built etc folder lies one level above the test output folder; its whole tree is
            // copied under _root\etc, so etc sits beside bin as it does there.
            var etc = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "etc");
            foreach (var file in Directory.GetFiles(etc, "*", SearchOption.AllDirectories))
            {
                // Cutting off the etc path and its separator leaves the path relative to etc, e.g.
                // ...\etc\themes\a.xml becomes themes\a.xml.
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
        public void ASubItemListsItsFoldersMaterialsAndTheUsageInTheSettingsLanguage()
        {
            // The start must run before the sub-item is made, since the language the sub-item uses
            // comes from the system settings the start loads.
            new Bootstrapper(Path.Combine(_root, "bin")).Start(Enumerable.Empty<ServiceRegistration>());
            var folder = Directory.CreateDirectory(Path.Combine(_root, "Media", "Abdomen", "Liver", "Dissect")).FullName;
            // Other.png and the Chinese voice are decoys: only the three known names, with the
            // English voice, are expected in the list.
            foreach (var name in new[] { "StandardImage.png", "ScanMethod.mp4", "English_ScanMotionVoice.mp3", "Chinese_ScanMotionVoice.mp3", "Other.png" })
            {
                File.WriteAllText(Path.Combine(folder, name), "");
            }
            // The usage texts are written as UTF-16 (Encoding.Unicode); only English.txt should
            // end up in Usage.
            File.WriteAllText(Path.Combine(folder, "Chinese.txt"), "zh", Encoding.Unicode);
            File.WriteAllText(Path.Combine(folder, "English.txt"), "Hold the probe transversely.", Encoding.Unicode);

            var subItem = new SubItemViewModel("Liver", "Dissect", folder);

            // Keyed by bare file name; ToDictionary throws on a duplicate key, so a material
            // listed twice also fails the test.
            var materials = subItem.ApplicationTutorialMaterial.Materials.ToDictionary(x => Path.GetFileName(x.SourceFile));
            Assert.Equal(new[] { "English_ScanMotionVoice.mp3", "ScanMethod.mp4", "StandardImage.png" }, materials.Keys.OrderBy(x => x));
            Assert.Equal(TutorialMeterialMediaEnum.Audio, materials["English_ScanMotionVoice.mp3"].MediaType);
            Assert.Equal(TutorialMeterialTypeEnum.ScanMotionVoice, materials["English_ScanMotionVoice.mp3"].MeterialType);
            Assert.Equal(TutorialMeterialMediaEnum.Video, materials["ScanMethod.mp4"].MediaType);
            Assert.Equal(TutorialMeterialTypeEnum.ScanMethod, materials["ScanMethod.mp4"].MeterialType);
            Assert.Equal(TutorialMeterialMediaEnum.Image, materials["StandardImage.png"].MediaType);
            Assert.Equal(TutorialMeterialTypeEnum.StandardImage, materials["StandardImage.png"].MeterialType);
            Assert.Equal("Liver", subItem.ApplicationTutorialMaterial.Id);
            Assert.Equal("Hold the probe transversely.", subItem.Usage);
        }
    }
}
