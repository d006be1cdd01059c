/*
 * Event data carrying one PatientInfo in a settable TempPatient property.
 */
using System;
using Alsaren.Modules.ExamInfoModule;

namespace Alsaren.Modules.ArchiveModule.View.Archive
{
    public class UpdatePatientInfoEventArgs : EventArgs
    {
        public PatientInfo TempPatient { get; set; }
    }
}
