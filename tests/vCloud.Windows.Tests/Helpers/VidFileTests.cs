using System;
using System.IO;
using System.Text;
using Alsaren.vCloud.Common.Vid2;
using Dicom;
using vCloud.Windows.Helpers;
using Xunit;

namespace vCloud.Windows.Tests.Helpers
{
    public class VidFileTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "vidfile-" + Guid.NewGuid().ToString("N"));

        public VidFileTests()
        {
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        /// <summary>A Part 10 file in explicit VR little endian holding the given (tag, VR, text) elements.</summary>
        private string WriteDicom(params Tuple<ushort, ushort, string, string>[] elements)
        {
            var path = Path.Combine(_folder, Guid.NewGuid().ToString("N") + ".dcm");
            using (var writer = new BinaryWriter(File.Create(path)))
            {
                writer.Write(new byte[128]);
                writer.Write(Encoding.ASCII.GetBytes("DICM"));
                WriteElement(writer, 0x0002, 0x0010, "UI", "1.2.840.10008.1.2.1");
                foreach (var e in elements) WriteElement(writer, e.Item1, e.Item2, e.Item3, e.Item4);
            }
            return path;
        }

        private static void WriteElement(BinaryWriter writer, ushort group, ushort element, string vr, string text)
        {
            var value = Encoding.ASCII.GetBytes(text.Length % 2 == 0 ? text : text + " ");
            writer.Write(group);
            writer.Write(element);
            writer.Write(Encoding.ASCII.GetBytes(vr));
            writer.Write((ushort)value.Length);
            writer.Write(value);
        }

        [Fact]
        public void TheProbeTakesTheCineRateAndTheTagsGoToTheExtendedData()
        {
            var dicom = WriteDicom(Tuple.Create((ushort)0x0008, (ushort)0x2144, "IS", "12"), Tuple.Create((ushort)0x0018, (ushort)0x0040, "IS", "30"));
            var target = Path.Combine(_folder, "out.vid");
            var dataSet = DicomFile.Open(dicom).Dataset;
            using (var vidFile = new VidFile(target))
            {
                vidFile.AddProbe(dataSet);
                vidFile.AddExtendedData(dataSet);
            }

            using (var data = new AlsarenImageData(target, OperationMode.Open))
            {
                Assert.Equal(30, data.Probe.FrameRate);
                Assert.Equal(AlsarenProbeType.Convex, data.Probe.Type);
                Assert.Equal(new VidExtendedData(new System.Collections.Generic.Dictionary<VidTag, IVidValue>
                {
                    { new VidTag("0008", "2144"), new VidStringValueElement("12") },
                    { new VidTag("0018", "0040"), new VidStringValueElement("30") },
                }).ToBytes(), data.ExtendedData);
            }
        }

        [Fact]
        public void WithoutAPositiveCineRateTheRecommendedRateCountsAndWithNeitherItIsOne()
        {
            var target = Path.Combine(_folder, "out.vid");
            using (var vidFile = new VidFile(target))
            {
                vidFile.AddProbe(DicomFile.Open(WriteDicom(Tuple.Create((ushort)0x0008, (ushort)0x2144, "IS", "12"), Tuple.Create((ushort)0x0018, (ushort)0x0040, "IS", "0"))).Dataset);
            }
            using (var data = new AlsarenImageData(target, OperationMode.Open))
            {
                Assert.Equal(12, data.Probe.FrameRate);
            }

            using (var vidFile = new VidFile(target))
            {
                vidFile.AddProbe(DicomFile.Open(WriteDicom()).Dataset);
            }
            using (var data = new AlsarenImageData(target, OperationMode.Open))
            {
                Assert.Equal(1, data.Probe.FrameRate);
            }
        }
    }
}
