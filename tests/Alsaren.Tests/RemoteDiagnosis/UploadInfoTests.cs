/*
 * Drives RdUploadInfoUtility against info files in a fresh temporary folder for each test. Save
 * writes an UploadInfo, and Load reads it back or returns null for a missing or unreadable file.
 * AddWorkOrderIdToXml and GetAtrributeValue edit and read the attributes of ExtraInfo text.
 * FoundationSetup.Run runs in the constructor. Dispose restores the thread culture that a test may
 * change and deletes the folder with its files.
 */
using System;
using System.Globalization;
using System.IO;
using System.Threading;
using Alsaren.Modules.RemoteDiagnosis;
using Alsaren.Tests.Foundation;
using Alsaren.vCloud.SDK.Lorvizo.Entities;
using Xunit;

namespace Alsaren.Tests.RemoteDiagnosis
{
    /// <summary>
    /// The remote diagnosis upload queue: each image waits with its info file (X.rd.xml) until
    /// the upload, which reloads it, writes the terminal record back and retries after a restart.
    /// </summary>
    public class UploadInfoTests : IDisposable
    {
        /// <summary>
        /// A GUID in the name gives each test instance its own folder.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "alsaren-rd-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// The culture is captured when the instance is built, before a test switches it, so
        /// Dispose can put it back.
        /// </summary>
        private readonly CultureInfo _culture = Thread.CurrentThread.CurrentCulture;

        public UploadInfoTests()
        {
            FoundationSetup.Run();
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            Thread.CurrentThread.CurrentCulture = _culture;
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void AQueuedImageIsRetriedWithTheSameExamRecordAndPatientInAnyCultureTheWorkstationRuns()
        {
            // The workstation runs in the language the user set, here German.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            var infoFile = Path.Combine(_folder, "1.rd.xml");
            var patient = new PatientInfo { PatientId = "P7", Birthday = new DateTime(1980, 3, 4), Weight = 72.5, IsMale = false };
            // The arguments map in the order of the assertion below: exam, work order, accession
            // number, application, terminal record (null here), patient, clip image id and the
            // movie flag.
            RdUploadInfoUtility.Save(new UploadInfo("E1", "W1", "A1", "C5-Abdomen-Liver", null, patient, "I1", true), infoFile);
            // Loading, setting the terminal record and saving again follows the upload's
            // write-back, so the second load must see both the original fields and T9.
            var queued = RdUploadInfoUtility.Load(infoFile);
            queued.TerminalRecordId = "T9";
            RdUploadInfoUtility.Save(queued, infoFile);

            var retried = RdUploadInfoUtility.Load(infoFile);

            Assert.Equal(new[] { "E1", "W1", "A1", "C5-Abdomen-Liver", "T9", "I1" },
                new[] { retried.ExamId, retried.WorkOrderId, retried.AccessionNumber, retried.Application, retried.TerminalRecordId, retried.ClipImageId });
            Assert.True(retried.Movie);
            Assert.Equal("P7", retried.PatientInfo.PatientId);
            Assert.Equal(new DateTime(1980, 3, 4), retried.PatientInfo.Birthday);
            // Under de-DE, 72.5 would be formatted with a comma, so the weight and birthday coming
            // back equal shows that the file does not depend on the culture.
            Assert.Equal(72.5, retried.PatientInfo.Weight);
            Assert.False(retried.PatientInfo.IsMale.Value);
        }

        [Fact]
        public void AnInfoFileThatIsMissingOrNotAnUploadInfoIsNoRecordAndAnExamlessOneIsNotWritten()
        {
            var infoFile = Path.Combine(_folder, "2.rd.xml");
            // A missing file gives null rather than an exception.
            Assert.Null(RdUploadInfoUtility.Load(infoFile));

            // With an empty exam id, nothing is written even though a work order is given.
            RdUploadInfoUtility.Save(new UploadInfo("", "W1", "", "", "", null, "", false), infoFile);
            Assert.False(File.Exists(infoFile));

            // A root element other than UploadInfo gives null.
            File.WriteAllText(infoFile, "<ExtraInfo/>");
            Assert.Null(RdUploadInfoUtility.Load(infoFile));
            // An UploadInfo whose Birthday is not a date also gives null and does not throw.
            File.WriteAllText(infoFile, "<UploadInfo><PatientInfo><Birthday>soon</Birthday></PatientInfo></UploadInfo>");
            Assert.Null(RdUploadInfoUtility.Load(infoFile));
        }

        [Fact]
        public void TheWorkOrderTheExamIsGivenIsTheOneItsUploadsCarry()
        {
            var extraInfo = "<ExtraInfo><Info name=\"AccessionNumber\" value=\"A1\"/></ExtraInfo>";

            // The WorkOrderId attribute is added beside AccessionNumber, which stays readable.
            var withOrder = RdUploadInfoUtility.AddWorkOrderIdToXml(extraInfo, "W1");

            Assert.Equal("W1", RdUploadInfoUtility.GetAtrributeValue(withOrder, "WorkOrderId"));
            Assert.Equal("A1", RdUploadInfoUtility.GetAtrributeValue(withOrder, "AccessionNumber"));
            // Extra info of another kind takes no work order; text that is no XML has none.
            Assert.Equal("<Other/>", RdUploadInfoUtility.AddWorkOrderIdToXml("<Other/>", "W1"));
            // Text that is not XML gives an empty string, not null.
            Assert.Equal(string.Empty, RdUploadInfoUtility.GetAtrributeValue("no xml", "WorkOrderId"));
        }
    }
}
