/*
 * Describes a read-only exam with its id, extra info, physician and operator names, a settable
 * Description and an IPatientInfo. IPatientInfo holds a Guid key, names and a demo flag; BirthDay
 * and IsMale are nullable, so callers must handle null. IScanImage and IReplayVisual take an
 * IExamInfo.
 */
using System;

namespace Alsaren.Models.Base.ImageStorage
{
    public interface IExamInfo
    {
        String ExamId { get; }
        String ExtraInfo { get; }
        String PerformingPhysician { get; }
        String ReferringPhysician { get; }
        String Operator { get; }
        String Description { get; set; }
        IPatientInfo Patient { get; }
    }

    public interface IPatientInfo
    {
        Guid Pkey { get; }
        String PatientId { get; }
        String FirstName { get; }
        String FamilyName { get; }
        String FullName { get; }
        DateTime? BirthDay { get; }
        Boolean? IsMale { get; }
        Boolean IsDemoPatient { get; }
    }
}
