/*
 * Public keys for reading extra patient fields, and the contract of a patient source that is fed
 * through InputHandler and queried with GetParameter after PatientChanged.
 */
using System;

namespace Alsaren.Modules.ExamInfoModule.ExtraRunExam
{
    public enum ExtraPatientInfoKeyEnum
    {
        ExamId,
        BirthDay,
        PatientName,
        Gender,
        PerformingPhysician,
        PatientId,
        ReadedCode
    }

    public interface IExtraRunningExam
    {
        Action<object> InputHandler { get; }
        DateTime ScannedTime { get; }
        event EventHandler PatientChanged;


        PatientParameterBase GetParameter(ExtraPatientInfoKeyEnum key);
    }
}
