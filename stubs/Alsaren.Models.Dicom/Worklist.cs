// Stand-in for the in-house DICOM library's modality worklist SCU and the records a C-FIND
// answer is read into (Patient, Study). The worklist SCP is another machine: the query fails
// with DicomNetworkUnavailableException (see DicomScu.cs).
using System;
using System.Collections.Generic;

namespace Alsaren.Models.Dicom.Network.Scu.Worklist
{
    public class DicomWorklistScu : SCU.DicomScu
    {
        /// <summary>Raised once per study of the C-FIND answer.</summary>
        public event EventHandler<StudyArgs> StudyAchieved;

        public void SendWorkListRequest(DateTime dateTimeMin, DateTime dateTimeMax, string patientId, string patientName,
            string stationAe, string stationName, string modality, bool forceDateFormat, bool autoSuccessWhenEndOfSequence)
        {
            throw Unavailable("Worklist C-FIND");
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
