/*
 * Contract for ID-card patient sources: callers feed input through InputHandler, listen for
 * PatientChanged, then read fields with GetParameter.
 */
using System;

namespace Alsaren.Modules.ExamInfoModule.ExtraRunExam.ReadId
{
    public interface IReadIdExtraRunningExam
    {
        Action<object> InputHandler { get; }
        DateTime ScannedTime { get; }
        event EventHandler PatientChanged;


        PatientParameterBase GetParameter(ExtraPatientInfoKeyEnum key);
    }
}
