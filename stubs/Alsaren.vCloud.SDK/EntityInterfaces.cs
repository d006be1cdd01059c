// Stand-in for the vCloud SDK's entity interfaces (Alsaren.vCloud.Common.EntityInterfaces): the
// terminal record, work order and diagnosis package records the terminal exchanges with the server.
using System;
using System.Collections.Generic;

namespace Alsaren.vCloud.Common.EntityInterfaces
{
    public enum GenderType
    {
        NotSpecified,
        Male,
        Female,
    }

    public enum WorkOrderState
    {
        Scheduled,
        Executing,
    }

    public enum WorkOrderSource
    {
        Local,
        Virtual,
    }

    public enum UpdateWorkOrderStateResult
    {
        SUCCESS,
        Fail,
        TERMINAL_NOT_MATCH,
    }

    public interface IRecordInfo
    {
        string PatientId { get; }
        string FirstName { get; }
        string LastName { get; }
        string ExamId { get; }
        string WorkOrderId { get; }
        string AccessionNumber { get; }
        DateTime? Birthday { get; }
        GenderType Gender { get; }
        DateTime CreateTime { get; }
    }

    public interface IPatient
    {
        string IdentityCardId { get; }
        string FirstName { get; }
        string LastName { get; }
        DateTime? Birthday { get; }
        GenderType GenderType { get; }
    }

    public interface IDiagnosisItem
    {
        string Name { get; }
    }

    public interface IDiagnosisPackageDiagnosisItem
    {
        IDiagnosisItem DiagnosisItem { get; }
    }

    public interface IDiagnosisPackage
    {
        string Id { get; }
        string Name { get; }
        IList<IDiagnosisPackageDiagnosisItem> DiagnosisPackageDiagnosisItems { get; }
    }

    public interface IWorkOrderDiagnosisPackage
    {
        IDiagnosisPackage DiagnosisPackage { get; }
    }

    public interface IWorkOrder
    {
        string Id { get; }
        IPatient Patient { get; }
        WorkOrderSource Source { get; }
        DateTime? AppointmentTime { get; }
        IList<IWorkOrderDiagnosisPackage> WorkOrderDiagnosisPackages { get; }
    }
}
