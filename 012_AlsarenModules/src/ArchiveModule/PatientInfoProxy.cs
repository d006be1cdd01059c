using System;
using Alsaren.Modules.ExamInfoModule;

namespace Alsaren.Modules.ArchiveModule
{
    /// <summary>
    /// A patient of a patient list (archive, worklist, work orders): its key, the size of its
    /// images, and the patient record once it is loaded.
    /// </summary>
    public class PatientInfoProxy
    {
        public PatientInfoProxy(Guid patientPrimaryKey, long imageSize)
        {
            PatientPrimaryKey = patientPrimaryKey;
            ImageSize = imageSize;
        }

        public Guid PatientPrimaryKey { get; set; }

        public long ImageSize { get; private set; }

        public PatientInfo Patient { get; set; }

        /// <summary>For a work-order patient: the appointment, the names of its diagnosis packages and the work order.</summary>
        public DateTime? AppointDateTime { get; set; }

        public string DiagnosisPackages { get; set; }

        public string WorkOrderId { get; set; }
    }
}
