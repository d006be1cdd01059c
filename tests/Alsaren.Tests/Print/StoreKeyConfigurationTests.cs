/*
 * Checks that StoreConfiguration survives a round trip through its text form and
 * StoreConfigurationBuilder, and how changing the destination constrains the file format and the
 * local-copy flag. Each test starts the shipped workstation inside a using block that disposes it
 * afterwards.
 */
using System.Linq;
using Alsaren.Models.Base.ImageStorage;
using Alsaren.Modules.PrintModule;
using Alsaren.Tests.Foundation;
using Xunit;

namespace Alsaren.Tests.Print
{
    /// <summary>
    /// The store key's configuration as the system settings keep it: written as text and read back
    /// (the start's system settings, as shipped).
    /// </summary>
    [Collection("Foundation statics")]
    public class StoreKeyConfigurationTests
    {
        [Fact]
        public void AStoreKeySettingIsReadBackAsItWasWritten()
        {
            using (var shipped = new ShippedStart())
            {
                shipped.Start();
                var written = new StoreConfiguration
                {
                    StoreDestination = StoreDestinationEnum.Usb,
                    FileFormat = StoreFileFormat.Mpg,
                    ImageType = StoreImageTypeEnum.Jpeg,
                    KeepFileOnLocalMachine = false,
                    UploadAfterEndExam = true,
                    StorageTimeSpan = 12,
                };

                var read = new StoreConfigurationBuilder().Create(written.ToString());

                // The read members are named differently from the written ones (Usb/USB,
                // Mpg/AviOrImage, Jpeg/JPEG), and the final Equal requires the whole configuration
                // to match.
                Assert.Equal(StoreDestinationEnum.USB, read.StoreDestination);
                Assert.Equal(StoreFileFormat.AviOrImage, read.FileFormat);
                Assert.Equal(StoreImageTypeEnum.JPEG, read.ImageType);
                Assert.False(read.KeepFileOnLocalMachine);
                Assert.True(read.UploadAfterEndExam);
                Assert.Equal(12, read.StorageTimeSpan);
                Assert.Equal(written, read);
            }
        }

        [Fact]
        public void TheDicomServerTakesDicomOnlyAndAnOldFourthFormatReadsAsVideo()
        {
            using (var shipped = new ShippedStart())
            {
                shipped.Start();
                // The initializer sets Mpg before the DicomServer destination, and the destination
                // then turns the format into DICOM, the only one offered.
                var toServer = new StoreConfiguration { FileFormat = StoreFileFormat.Mpg, StoreDestination = StoreDestinationEnum.DicomServer };
                Assert.Equal(StoreFileFormat.DICOM, toServer.FileFormat);
                Assert.Equal(new[] { StoreFileFormat.DICOM }, toServer.SupportStoreFileFormats.ToArray());

                // The text form is Key:value pairs split by semicolons; a stored format 3 reads as
                // AviOrImage.
                var old = new StoreConfigurationBuilder().Create("StoreDestination:0;FileFormat:3");
                Assert.Equal(StoreFileFormat.AviOrImage, old.FileFormat);
            }
        }

        [Fact]
        public void MovingFromAServerToTheLocalMachineKeepsTheFileThere()
        {
            using (var shipped = new ShippedStart())
            {
                shipped.Start();
                var configuration = new StoreConfiguration { StoreDestination = StoreDestinationEnum.DicomServer, KeepFileOnLocalMachine = false };

                // Moving the destination to LocalMachine turns KeepFileOnLocalMachine back on
                // although it was set false.
                configuration.StoreDestination = StoreDestinationEnum.LocalMachine;

                Assert.True(configuration.KeepFileOnLocalMachine);
            }
        }
    }
}
