/*
 * Extends the assigned-terminals filter with an AssignedToMe flag and an ExamRecordState of type
 * RecordFilterType.
 */
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Protocol.Infrastructures;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces
{
    public interface IExamRecordFilter : IAssignedTerminalsFilter
    {
        bool AssignedToMe { get; set; }

        RecordFilterType ExamRecordState { get; set; }
    }
}
