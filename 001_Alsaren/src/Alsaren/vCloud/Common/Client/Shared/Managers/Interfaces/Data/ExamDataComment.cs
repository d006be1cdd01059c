/*
 * Holds one comment on exam data for local storage: its text and score, their default values, its
 * creator, the exam data it belongs to, and its timestamps.
 */
using System;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data
{
    public class ExamDataComment : LocalDbModelBase
    {
        public DateTime ModifyTime { get; set; }

        public DateTime CreateTime { get; set; }

        public string Content { get; set; }

        public double Score { get; set; }

        public string CreatorId { get; set; }

        public string ExamDataId { get; set; }

        public string DefaultContent { get; set; }

        public double DefaultScore { get; set; }
    }
}
