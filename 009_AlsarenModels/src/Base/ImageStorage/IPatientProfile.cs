using System;

namespace Alsaren.Models.Base.ImageStorage
{
    /// <summary>
    /// A profile is the light record of a patient, and the detail, info and exams are loaded from
    /// it on demand.
    /// </summary>
    public interface IPatientProfile
    {
        /// <summary>
        ///     Gets source that the patient belongs to.
        /// </summary>
        IPatientDataSource Source { get; }

        /// <summary>
        ///     Gets patient identity.
        /// </summary>
        Guid Pkey { get; }

        /// <summary>
        ///     Gets public record number, eg. 1564637.
        /// </summary>
        string PatientId { get; }

        /// <summary>
        ///     Gets full name of patient.
        /// </summary>
        string FullName { get; }

        /// <summary>
        ///     Gets value indicating whether the patient is demoable.
        /// </summary>
        bool IsDemoPatient { get; }

        /// <summary>
        ///     Gets value indicating whether the matched source is default one.
        /// </summary>
        bool IsDefault { get; }

        /// <summary>
        /// Holds the data taken over from the work order.
        /// </summary>
        IWorkOrderAppendix WorkOrderAppendix { get; }

        /// <summary>
        /// The clone can then take a different source through UpdateSource.
        /// </summary>
        IPatientProfile Clone();

        bool Equals(IPatientProfile other);

        /// <summary>
        /// Moves the profile to another source, so paths resolved later use the new source.
        /// </summary>
        void UpdateSource(IPatientDataSource source);

        /// <summary>
        /// Matches all three name parts at once.
        /// </summary>
        bool MatchName(string firstName, string middleName, string familyName);

        IPatientDetail LoadDetail();

        event EventHandler PatientIdChanged;

        event EventHandler NameChanged;

        event EventHandler Refresh;

        event EventHandler IsDefaultChanged;

        IPatientInfo LoadPatientInfo();

        IExamInfo LoadExam(string examId);

        string GetPatientFolderPath();

        string GetDescriptorFolderPath();

        string GetStainFolderPath();

        /// <summary>
        /// Gives the patient a new folder path, which changes what GetPatientFolderPath returns.
        /// </summary>
        void SetNewPatientFolderPath();

        /// <summary>
        /// Resolves a folder name to the path of the patient folder.
        /// </summary>
        string LocatePatientFolder(string folder);

        void SetIsDirtyTrue();
    }


}
