using System;
using Alsaren.Modules.ExamInfoModule;

namespace Alsaren.Models.Base.ImageStorage
{
#if DUPLICATE_OUT_OF_BUILD // built from 011_AlsarenModulesExamInfoModule/src/GenderType.cs
    /// <summary>
    /// NotSelected is zero, so a default value means no gender was chosen.
    /// </summary>
    public enum GenderType
    {
        // Value 1 is more meaningful in ManagedUser constructor.
        NotSelected = 0,
        Male = 1,
        Female = 2
    }
#endif

    public interface IPatientDetail
    {
        /// <summary>
        ///     Gets and sets the additional physician identity.
        /// </summary>
        string SecondId { get; }

        /// <summary>
        ///     Gets and sets age.
        /// </summary>
        IAge Age { get; }

        /// <summary>
        ///     Gets and sets gender.
        /// </summary>
        GenderType Gender { get; }

        /// <summary>
        ///     Gets and sets the date of last acquisition.
        /// </summary>
        DateTime? LastDate { get; }

        /// <summary>
        ///     See <see cref="IExamInfo.AccessionNumber" />
        /// </summary>
        string AccessionNumber { get; }

        /// <summary>
        ///     来自工作单信息附加参数
        /// </summary>
        DateTime AppointDateTime { get; }

        /// <summary>
        /// Raised after UpdateAge or another change to the age.
        /// </summary>
        event EventHandler AgeChanged;
        event EventHandler GenderChanged;
        
        /// <summary>
        /// Only the values that fit the age unit are kept, as with IAge.
        /// </summary>
        [Obsolete("IAge need further refactor")]
        void UpdateAge(int year, int month, int week, int day);

        /// <summary>
        /// Marks the detail as changed so that it is saved again.
        /// </summary>
        void SetIsDirtyTrue();
    }
}
