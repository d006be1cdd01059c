/*
 * Holds the patient and exam currently being worked on. It raises change events and property
 * notifications, and exposes the latest snapshot together with the area it came from.
 */
using System.ComponentModel;
using Alsaren.Infrastructure.Enums;

namespace Alsaren.Modules.ExamInfoModule
{
    public interface IRunningExam : INotifyPropertyChanged
    {
        PatientInfo CurrentPatient { get; set; }

        ExamInfo CurrentExam { get; set; }

        event System.EventHandler CurrentPatientChanged;

        event System.EventHandler CurrentExamChanged;

        ClipImage Snapshot { get; }

        ReferenceAreaEnum SnapshotArea { get; }

        /// <summary>
        /// Ensure current exam is available.
        /// </summary>
        bool EnsureCurrentExamAvailable(bool checkImageCount = false);

        string GenerateUid();

        bool UpdatePatientIndexProperties();
    }
}
