using System;

namespace Alsaren.Models.Base.ImageStorage
{
    /// <summary>
    ///     Defines information about the patient.
    /// </summary>
    public interface IPatientInfo
    {
        /// <summary>
        ///     Gets patient profile.
        /// </summary>
        IPatientProfile Profile { get; }

        /// <summary>
        ///     <see cref="IPatientProfile.Pkey" />
        /// </summary>
        Guid Pkey { get; }

        /// <summary>
        ///     <see cref="IPatientProfile.PatientId" />
        /// </summary>
        string PatientId { get; }

        /// <summary>
        ///     Gets or sets first name of patient.
        /// </summary>
        string FirstName { get; set; }

        /// <summary>
        ///     Gets or sets family name of patient.
        /// </summary>
        string FamilyName { get; set; }

        /// <summary>
        ///     Gets or sets middle name of patient.
        /// </summary>
        string MiddleName { get; set; }

        /// <summary>
        ///     <see cref="IPatientProfile.FullName" />
        /// </summary>
        string FullName { get; }

        /// <summary>
        ///     Gets and sets value indicating birth day of belonging patient.
        /// </summary>
        DateTime? BirthDay { get; }

        /// <summary>
        ///     Gets value indicating whether the patient is male or not.
        /// </summary>
        bool? IsMale { get; }

        /// <summary>
        ///     Gets value indicating whether the patient is demoable.
        /// </summary>
        bool IsDemoPatient { get; }

        /// <summary>
        ///     Gets or sets age of patient.
        /// </summary>
        IAge Age { get; }
    }
}
