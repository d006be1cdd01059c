using System.Linq;
using System.Xml;
using Alsaren.Services.SystemServices.Workstation;
using Alsaren.Tests.Models;
using Xunit;

namespace Alsaren.Tests.SystemServices
{
    [Collection("Foundation statics")]
    public class FtpFolderTests
    {
        [Fact]
        public void SavedFoldersAreReadBackFromTheUserFile()
        {
            using (new ModelSettings().Set("PathManager", "UserdefinedFolder", "Userdefined"))
            {
                var repository = FtpFolderRepository.Instance;
                repository.Add(new FtpFolder { DateFolder = "20240105", Files = "IMG001.dcm;IMG002.dcm", HospitalId = 42 });
                repository.SaveChange();

                var document = new XmlDocument();
                document.Load(repository.GetFilePath());
                var folders = document.DocumentElement.SelectNodes(FtpFolder.TypeName).Cast<XmlElement>()
                    .Select(x => (FtpFolder)FtpFolder.ToObject(null, x)).ToList();

                var folder = folders.Last();
                Assert.Equal("20240105", folder.DateFolder);
                Assert.Equal("IMG001.dcm;IMG002.dcm", folder.Files);
                Assert.Equal(42, folder.HospitalId);
            }
        }

        [Fact]
        public void AnElementWithoutValuesGivesAnEmptyFolder()
        {
            var document = new XmlDocument();
            var element = document.CreateElement(FtpFolder.TypeName);
            element.SetAttribute("HospitalId", "not a number");

            var folder = (FtpFolder)FtpFolder.ToObject(null, element);

            Assert.Null(folder.DateFolder);
            Assert.Null(folder.Files);
            Assert.Equal(0, folder.HospitalId);
            Assert.Null(FtpFolder.ToObject(null, null));
        }
    }
}
