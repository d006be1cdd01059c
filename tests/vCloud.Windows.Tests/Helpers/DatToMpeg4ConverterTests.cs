/*
 * Builds a download folder holding one image data cache file with one frame and a three-byte .dat
 * file, then runs DatToMpeg4Converter.ConvertToFMPeg on it. It checks that the export folder ends
 * up with a single JPEG whose bytes are exactly that frame. Each test instance makes its own
 * temporary folder in the constructor, and Dispose removes it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using Alsaren.vCloud.Common.Vid2;
using Alsaren.vCloud.Common.Vid2.Codec;
using vCloud.Windows.Utilities;
using Xunit;

namespace vCloud.Windows.Tests.Helpers
{
    public class DatToMpeg4ConverterTests : IDisposable
    {
        /// <summary>
        /// The GUID in "N" format (32 hex digits, no dashes) keeps each instance's folder apart
        /// from other runs.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "dat2mp4-" + Guid.NewGuid().ToString("N"));

        public DatToMpeg4ConverterTests()
        {
            Directory.CreateDirectory(Path.Combine(_folder, "download"));
            Directory.CreateDirectory(Path.Combine(_folder, "export"));
        }

        public void Dispose()
        {
            // Recursive, so the converter's output in export goes too.
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void AOneFrameDownloadIsExportedAsItsFrameInJpegAndDatFilesAreSkipped()
        {
            var download = Path.Combine(_folder, "download");
            byte[] frame;
            // The data and bitmap are disposed at the end of this block, before the converter runs
            // on the folder.
            using (var data = new AlsarenImageData(Path.Combine(download, "a.dat.cache"), OperationMode.Create))
            using (var bitmap = new Bitmap(16, 8))
            {
                data.AddProbe(new AlsarenProbe("C5-2", AlsarenProbeType.Convex, new AlsarenApplication("abd", "abd0", "Abdomen", "General", false), 25));
                var image = new AlsarenImageEncoder().Encode(bitmap);
                // The encoded frame bytes are kept for the byte-for-byte check on the exported
                // file.
                frame = image.ImageData;
                data.AddImage(image);
            }
            // This .dat is only three bytes; the single-file assertion below expects it to yield
            // no export.
            File.WriteAllBytes(Path.Combine(download, "b.dat"), new byte[] { 1, 2, 3 });

            var export = Path.Combine(_folder, "export");
            DatToMpeg4Converter.ConvertToFMPeg(new[] { download }, export, new List<string>());

            var files = Directory.GetFiles(export);
            Assert.Single(files);
            // The name is checked only for its "_a.jpeg" ending, the "a" of a.dat.cache; whatever
            // precedes the underscore is left free.
            Assert.EndsWith("_a.jpeg", files[0]);
            Assert.Equal(frame, File.ReadAllBytes(files[0]));
        }
    }
}
