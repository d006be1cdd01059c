/*
 * Writes a .vid file through AlsarenImageData in Create mode with one probe and two encoded
 * bitmaps, then reopens it in Open mode and checks the image count, the probe, one image's index
 * and its decoded size. A second test writes a file that lacks the expected header and expects
 * opening it to throw InvalidDataException. xUnit makes a new instance for each test, so each test
 * gets its own temp folder, created in the constructor and deleted recursively in Dispose.
 */
using System;
using System.Drawing;
using System.IO;
using Alsaren.vCloud.Common.Vid2;
using Alsaren.vCloud.Common.Vid2.Codec;
using Xunit;

namespace vCloud.Windows.Tests.Common
{
    public class Vid2ImageDataTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "vid2-" + Guid.NewGuid().ToString("N"));

        public Vid2ImageDataTests()
        {
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void FramesWrittenToAFileAreReadBackWithTheirProbe()
        {
            var path = Path.Combine(_folder, "cine.vid");
            var encoder = new AlsarenImageEncoder();
            using (var data = new AlsarenImageData(path, OperationMode.Create))
            {
                data.AddProbe(new AlsarenProbe("C5-2", AlsarenProbeType.Convex, new AlsarenApplication("abd", "abd0", "Abdomen", "General", false), 25));
                using (var first = new Bitmap(32, 24))
                using (var second = new Bitmap(16, 8))
                {
                    data.AddImage(encoder.Encode(first));
                    data.AddImage(encoder.Encode(second));
                }
            }
            // Once the writer is disposed, no ".tmp" file may be left beside the finished file.
            Assert.False(File.Exists(path + ".tmp"));

            using (var data = new AlsarenImageData(path, OperationMode.Open))
            {
                Assert.Equal(2, data.ImageCount);
                Assert.Equal("C5-2", data.Probe.Name);
                Assert.Equal("Abdomen", data.Probe.Application.ApplicationName);
                Assert.Equal(25, data.Probe.FrameRate);
                // Index 1 is the second image added, so it decodes to the 16x8 bitmap.
                var image = data.GetImage(1);
                Assert.Equal(1, image.Index);
                using (var bitmap = new AlsarenImageDecoder().Decode(image))
                {
                    Assert.Equal(new Size(16, 8), bitmap.Size);
                }
                // Only indexes 0 and 1 exist, so index 2 is past the end.
                Assert.Throws<IndexOutOfRangeException>(() => data.GetImage(2));
            }
        }

        [Fact]
        public void AFileWithoutTheHeaderIsRefused()
        {
            var path = Path.Combine(_folder, "other.vid");
            using (var stream = File.Create(path))
            {
                var text = System.Text.Encoding.Unicode.GetBytes("NOT A VID");
                // A 4-byte length prefix comes before the UTF-16 text, so "NOT A VID" is written
                // as 18 bytes after a length of 18.
                stream.Write(BitConverter.GetBytes(text.Length), 0, 4);
                stream.Write(text, 0, text.Length);
            }
            Assert.Throws<InvalidDataException>(() => new AlsarenImageData(path, OperationMode.Open));
            File.Delete(path);
        }
    }
}
