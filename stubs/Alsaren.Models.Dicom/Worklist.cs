// Stand-in for the in-house DICOM library's modality worklist SCU and the records a C-FIND
// answer is read into (Patient, Study). The worklist SCP is another machine: the query is handed
// on to dcmtk's findscu, which writes each answer to a file; dcm2xml reads each one back.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;

namespace Alsaren.Models.Dicom.Network.Scu.Worklist
{
    public class DicomWorklistScu : SCU.DicomScu
    {
        /// <summary>Raised once per study of the C-FIND answer.</summary>
        public event EventHandler<StudyArgs> StudyAchieved;

        /// <summary>
        /// C-FIND of the scheduled steps in the date range (only the first day with forceDateFormat,
        /// whose search has no stop date). With autoSuccessWhenEndOfSequence, a query that ends in
        /// failure after its answers counts as done.
        /// </summary>
        public void SendWorkListRequest(DateTime dateTimeMin, DateTime dateTimeMax, string patientId, string patientName,
            string stationAe, string stationName, string modality, bool forceDateFormat, bool autoSuccessWhenEndOfSequence)
        {
            var dates = dateTimeMin.ToString("yyyyMMdd", CultureInfo.InvariantCulture) +
                        (forceDateFormat ? string.Empty : "-" + dateTimeMax.ToString("yyyyMMdd", CultureInfo.InvariantCulture));
            const string step = "ScheduledProcedureStepSequence[0].";
            var folder = Path.Combine(Path.GetTempPath(), "worklist-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                var args = Peer("-W", "-X", "-od", folder,
                    "-k", "SpecificCharacterSet", "-k", "PatientName=" + patientName, "-k", "PatientID=" + patientId,
                    "-k", "PatientSex", "-k", "PatientBirthDate", "-k", "AccessionNumber", "-k", "StudyInstanceUID",
                    "-k", "RequestedProcedureID", "-k", "RequestedProcedureDescription",
                    "-k", step + "Modality=" + modality, "-k", step + "ScheduledStationAETitle=" + stationAe,
                    "-k", step + "ScheduledStationName=" + stationName, "-k", step + "ScheduledProcedureStepStartDate=" + dates,
                    "-k", step + "ScheduledProcedureStepStartTime");
                string output;
                var code = Dcmtk.Run(this, "findscu", args, out output);
                var answers = Directory.GetFiles(folder, "rsp*.dcm").OrderBy(x => x, StringComparer.Ordinal).ToArray();
                foreach (var answer in answers)
                {
                    OnStudyAchieved(new StudyArgs(ReadStudy(answer)));
                }
                if (!autoSuccessWhenEndOfSequence || answers.Length == 0)
                {
                    Dcmtk.ThrowOnFailure("findscu", code, output);
                }
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        private Study ReadStudy(string answer)
        {
            Dcmtk.Check(this, "dcm2xml", new[] { "+U8", answer, answer + ".xml" });
            var xml = new XmlDocument();
            xml.Load(answer + ".xml");
            Func<string, string> value = tag =>
            {
                var node = xml.SelectSingleNode("//element[@tag='" + tag + "']");
                return node == null ? null : node.InnerText;
            };

            var patient = new Patient
            {
                PatientId = value("0010,0020"),
                PatientName = value("0010,0010"),
                PatientSex = value("0010,0040"),
                PatientBirthDate = ReadDate(value("0010,0030"), null),
            };
            var study = new Study
            {
                Patient = patient,
                StudyID = value("0040,1001"),
                StudyInstanceId = value("0020,000d"),
                AccessionNumber = value("0008,0050"),
                StudyDescription = value("0032,1060"),
                StudyDateTime = ReadDate(value("0040,0002"), value("0040,0003")) ?? default(DateTime),
            };
            patient.Studys.Add(study);
            return study;
        }

        /// <summary>A DICOM date (DA) and time (TM, hours first, seconds and fractions optional).</summary>
        private static DateTime? ReadDate(string date, string time)
        {
            DateTime day;
            if (!DateTime.TryParseExact(date, "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out day)) return null;
            var digits = new string((time ?? string.Empty).TakeWhile(char.IsDigit).ToArray()).PadRight(6, '0');
            return day.AddHours(int.Parse(digits.Substring(0, 2))).AddMinutes(int.Parse(digits.Substring(2, 2))).AddSeconds(int.Parse(digits.Substring(4, 2)));
        }

        protected virtual void OnStudyAchieved(StudyArgs e)
        {
            var handler = StudyAchieved;
            if (handler != null) handler(this, e);
        }
    }

    public class StudyArgs : EventArgs
    {
        public StudyArgs(Study study)
        {
            Study = study;
        }

        public Study Study { get; private set; }
    }

    public class Patient
    {
        public Patient()
        {
            Studys = new List<Study>();
        }

        public string PatientId { get; set; }

        /// <summary>DICOM person name: components separated by '^'.</summary>
        public string PatientName { get; set; }

        public string PatientSex { get; set; }

        public DateTime? PatientBirthDate { get; set; }

        public List<Study> Studys { get; private set; }
    }

    public class Study
    {
        public Patient Patient { get; set; }

        public string StudyID { get; set; }

        public string StudyInstanceId { get; set; }

        public string AccessionNumber { get; set; }

        public string StudyDescription { get; set; }

        public DateTime StudyDateTime { get; set; }
    }
}
