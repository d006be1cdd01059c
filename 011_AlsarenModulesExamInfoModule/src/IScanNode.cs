/*
 * Contracts for scan entries: a named, serializable scan node with an active flag that is told
 * when exam properties change, and a provider of the last replayed scan.
 */
using Alsaren.Infrastructure.Collections;
using Alsaren.Models.Base.Persistence;

namespace Alsaren.Modules.ExamInfoModule
{
    public interface ILastReplayedScanManager
    {
        ScanInfo LastReplayedScan { get; }
    }

    public interface IScanNode : ISerializableData, INamedObject<string>
    {
        bool IsEmpty { get; }

        void DetachMeasureItem();

        string ApplicationName { get; }

        string CategoryName { get; }

        void OnExamInfoPropertyChanged(string propertyName);

        bool IsActive { get; set; }
    }
}
