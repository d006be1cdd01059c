/*
 * Checks file and folder helpers, reading a file's last lines, one native struct's layout and a
 * spectrum's propagation against results worked out by hand. Each test instance makes its own
 * uniquely named folder under the temp path in the constructor and deletes it with all contents in
 * Dispose, so tests never see each other's files. The foundation setup runs before that folder is
 * made.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using Alsaren.DataManager.Memory;
using Alsaren.MathLib;
using Xunit;

namespace Alsaren.Tests.Foundation
{
    public class AlsarenIOTests : IDisposable
    {
        /// <summary>
        /// The random name keeps parallel or repeated runs from sharing a folder.
        /// </summary>
        private readonly string _work = Path.Combine(Path.GetTempPath(), "alsaren-io-" + Guid.NewGuid().ToString("N"));

        public AlsarenIOTests()
        {
            // Guarded by a lock and a flag, so it registers the settings only once per process
            // however many instances call it.
            FoundationSetup.Run();
            Directory.CreateDirectory(_work);
        }

        public void Dispose()
        {
            Directory.Delete(_work, true);
        }

        private string MakeFolder(string name)
        {
            var folder = Path.Combine(_work, name);
            Directory.CreateDirectory(Path.Combine(folder, "sub"));
            File.WriteAllText(Path.Combine(folder, "a.txt"), "alpha");
            File.WriteAllBytes(Path.Combine(folder, "sub", "b.bin"), new byte[] { 1, 2, 3 });
            // A fixed UTC time lets the copy's write time be compared exactly.
            File.SetLastWriteTimeUtc(Path.Combine(folder, "a.txt"), new DateTime(2020, 1, 2, 3, 4, 5, DateTimeKind.Utc));
            return folder;
        }

        [Fact]
        public void CopyAFolder()
        {
            var source = MakeFolder("source");
            var copy = Path.Combine(_work, "copy");

            AlsarenIO.CopyFolder(source, copy);
            Assert.Equal("alpha", File.ReadAllText(Path.Combine(copy, "a.txt")));
            Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(Path.Combine(copy, "sub", "b.bin")));
            Assert.Equal(new DateTime(2020, 1, 2, 3, 4, 5, DateTimeKind.Utc), File.GetLastWriteTimeUtc(Path.Combine(copy, "a.txt")));
        }

        [Fact]
        public void AMissingSourceFolderIsRefused()
        {
            var missing = Path.Combine(_work, "missing");
            Assert.Throws<IOException>(() => AlsarenIO.CopyFolder(missing, Path.Combine(_work, "x")));
        }

        [Fact]
        public void MovingOntoAnExistingFileNeedsOverwrite()
        {
            var source = Path.Combine(_work, "s.txt");
            var dest = Path.Combine(_work, "d.txt");
            File.WriteAllText(source, "new");
            File.WriteAllText(dest, "old");

            Assert.Throws<IOException>(() => AlsarenIO.MoveFile(source, dest));
            // Still "old" shows the refused move left the destination untouched.
            Assert.Equal("old", File.ReadAllText(dest));
        }

        [Fact]
        public void TheLastLinesOfAFileAreRead()
        {
            var path = Path.Combine(_work, "log.txt");
            File.WriteAllText(path, "one\ntwo\nthree\n");

            // Two of three lines gives the last two with their ending; asking for ten gives the
            // whole file.
            Assert.Equal("two\nthree\n", AlsarenFile.ReadLastLinesText(path, 2, null, "\n"));
            Assert.Equal("one\ntwo\nthree\n", AlsarenFile.ReadLastLinesText(path, 10, null, "\n"));
        }

        [Fact]
        public void AHeapEntrysRegionSizesFollowItsWordOfFlags()
        {
            // Pointer size plus 8: 16 in a 64-bit process, 12 in a 32-bit one.
            Assert.Equal(IntPtr.Size + 8, Marshal.OffsetOf(typeof(PROCESS_HEAP_ENTRY), "dwCommittedSize").ToInt32());
        }

        [Fact]
        public void ASpectrumsUpperHalfMirrorsItsWeights()
        {
            var spectrum = new CalcFFT(8);
            var result = new CalcFFT(8);
            for (int k = 0; k < 8; k++)
                spectrum._data[k] = new Ipp64fc(1.0, 1.0);

            // 8 MHz sampling: bin k weighs 10^-k * k / 2.
            Assert.True(spectrum.Propagate(1.0, 1.0E-5, 1.25E-7, result));
            // For k = 1 the expected weight is 0.1 * 1 / 2 = 0.05; for k = 3 it is 0.001 * 3 / 2 =
            // 0.0015.
            for (int k = 1; k < 4; k++)
            {
                Assert.Equal(System.Math.Pow(10.0, -k) * k / 2, result._data[k].re, 12);
                // Bin 8 - k must equal bin k in both parts, e.g. bin 7 equals bin 1.
                Assert.Equal(result._data[k].re, result._data[8 - k].re, 12);
                Assert.Equal(result._data[k].im, result._data[8 - k].im, 12);
            }
        }
    }
}
