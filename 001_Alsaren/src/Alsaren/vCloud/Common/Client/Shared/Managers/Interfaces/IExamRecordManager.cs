using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Alsaren.vCloud.Common.Client.Shared.Common.Controls;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using Alsaren.vCloud.Common.Client.Shared.Managers.Lorvizo;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces
{
    /// <summary>
    /// Exam record list manager, with paging and a local cache.
    /// </summary>
    interface IExamRecordManager : IClientManager, ICacheManager
    {
        event EventHandler SelectedExamRecordChanged;

        event EventHandler<ExamRecordFinishedArgs> ExamRecordFinished;

        /// <summary>
        /// Raised when a page asks to go to the report list; the main window shows itself.
        /// </summary>
        event EventHandler OnGotoReportListHandler;

        ExamRecord SelectedExamRecord { get; set; }

        /// <summary>
        /// True while the selected record was reached through remote diagnosis.
        /// </summary>
        bool IfFromRemoteDiagnosis { get; set; }

        // The quality review button of the display: the sender is a boxed bool (shown / scoring label).
        event EventHandler OnIfShowQCScoreCommandChangedHandler;

        event EventHandler OnChangeQCScoreCommandDiscriptionHandler;

        /// <summary>
        /// The exam record a chat opened (with its id), shown when no record is selected.
        /// </summary>
        string ExamRecordIdOfChat { get; set; }

        ExamRecord examRecordOfChat { get; set; }

        IExamRecordFilter ExamRecordFilter { get; }

        IReadOnlyList<ExamRecord> ExamRecords { get; }

        bool ExamRecordsLoaded { get; }

        /// <summary>
        /// force defaults to true, which reloads even when ExamRecordsLoaded is already set.
        /// </summary>
        Task GetLatestExamRecordsAsync(bool force = true);

        /// <summary>
        /// startIndex is the count already loaded, so the next page continues from there.
        /// </summary>
        Task GetMoreExamReocordsAsync(int startIndex);

        Task FinishRecordAsync(string examRecordId);

        /// <summary>
        /// Reverses FinishRecordAsync for the same record id.
        /// </summary>
        Task RecoverFinishedRecordAsync(string examRecordId);

        /// <summary>
        /// Reads only loaded records; use the async overload to fetch from the server.
        /// </summary>
        ExamRecord GetExamRecordById(string examRecordId);

        Task<ExamRecord> GetExamRecordByIdAsync(string examRecordId);

        Task<IEnumerable<ExamRecord>> GetExamRecordsAsync(IExamRecordFilter filter);

        Task GetMoreExamReocordsAsync(IExamRecordFilter filter);
    }
}
