/*
 * Storage record linking a downloaded exam data item and its exam record to the local file path
 * where it was saved.
 */
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data
{
    public class DownloadedExamDataInfo : IFileStorage
    {
        public string Id { get; set; }
        public string ExamDataId { get; set; }
        public string ExamRecordId { get; set; }
        public string FilePath { get; set; }
    }
}
