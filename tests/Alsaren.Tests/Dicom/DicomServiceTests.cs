using System;
using System.Reflection;
using System.Runtime.Serialization;
using Alsaren.Modules.Dicom;
using Alsaren.Modules.ExamInfoModule;
using Alsaren.Tests.Models;
using Xunit;

namespace Alsaren.Tests.Dicom
{
    /// <summary>
    /// The DICOM service's settings and worklist records. Under Mono the service cannot be made
    /// whole: its constructor ends by hooking the DICOM upload queue to the clipboard service,
    /// whose interface carries WPF types that do not load here. So the constructor is run on a
    /// bare instance up to that point, and the worklist name parsing is called as the worklist
    /// answer handler calls it.
    /// </summary>
    [Collection("Foundation statics")]
    public class DicomServiceTests
    {
        private const BindingFlags Private = BindingFlags.Instance | BindingFlags.NonPublic;

        [Fact]
        public void EachScpTimeoutIsReadFromItsOwnKey()
        {
            using (var settings = new ModelSettings())
            {
                settings.Set("DICOM", "SCPTestTimeout", "1000").Set("DICOM", "SCPStoreTimeout", "2000")
                    .Set("DICOM", "SCPFindTimeout", "3000").Set("DICOM", "SCPPrintTimeout", "4000").Set("DICOM", "SCPMppsTimeout", "5000");
                var service = (DicomServiceImpl)FormatterServices.GetUninitializedObject(typeof(DicomServiceImpl));

                // Stops at the upload queue, which needs the clipboard service (see above).
                Assert.Throws<TargetInvocationException>(() => typeof(DicomServiceImpl).GetConstructor(Type.EmptyTypes).Invoke(service, null));

                Assert.Equal(1000, typeof(DicomServiceImpl).GetField("_scpTestTimeout", Private).GetValue(service));
                Assert.Equal(2000, typeof(DicomServiceImpl).GetField("_scpStoreTimeout", Private).GetValue(service));
                Assert.Equal(3000, typeof(DicomServiceImpl).GetField("_scpFindTimeout", Private).GetValue(service));
                Assert.Equal(4000, typeof(DicomServiceImpl).GetField("_scpPrintTimeout", Private).GetValue(service));
                Assert.Equal(5000, typeof(DicomServiceImpl).GetField("_scpMppsTimeout", Private).GetValue(service));
            }
        }

        [Theory]
        [InlineData("FamilyName^FirstName", "Doe", "Doe", null, null)]
        [InlineData("FamilyName^FirstName", "Doe^John", "Doe", null, "John")]
        [InlineData("FamilyName^FirstName", "Doe^John^Q", "Doe", "John", "Q")]
        [InlineData("FirstName^FamilyName", "John", null, null, "John")]
        [InlineData("FirstName^FamilyName", "John^Doe", "Doe", null, "John")]
        public void AWorklistNameIsSplitByTheChosenFormat(string format, string name, string family, string middle, string first)
        {
            using (new ModelSettings())
            {
                var service = FormatterServices.GetUninitializedObject(typeof(DicomServiceImpl));
                var patient = new PatientInfo(Guid.NewGuid());

                typeof(DicomServiceImpl).GetMethod("ParseNameText", Private).Invoke(service, new object[] { patient, name, format });

                Assert.Equal(family, patient.FamilyName);
                Assert.Equal(middle, patient.MiddleName);
                Assert.Equal(first, patient.FirstName);
            }
        }
    }
}
