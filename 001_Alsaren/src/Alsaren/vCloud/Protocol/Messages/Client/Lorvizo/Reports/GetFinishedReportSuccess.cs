/*
 * Holds a list of finished reports plus an optional creation time. The sending constructor writes
 * both into the dictionary, and the receiving constructor reads them back, treating the time as
 * present only when its tag exists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.Transfer;
using Alsaren.vCloud.Protocol.Messages.Report;

namespace Alsaren.vCloud.Protocol.Messages.Client.Lorvizo.Reports
{
    internal class GetFinishedReportSuccess:DictionaryMessage
    {
        public DateTime CreateDateTime { get; }
        public IReadOnlyList<ReportInfoMessage> Reports { get; }
        /// <summary>
        /// Returns CreateDateTime, so when no time was supplied it yields default(DateTime) rather
        /// than null.
        /// </summary>
        public DateTime? LastFinishedRecordCreateTime => CreateDateTime;

        public GetFinishedReportSuccess(IEnumerable<ReportInfoMessage> reports, DateTime? createTime):base(ReportTags.GetFinishedReportSuccess)
        {
            if (createTime != null)
            {
                CreateDateTime = createTime.Value;
                AddMessage(ReportTags.CreateTime, new DateTimeElement(createTime.Value));
            }
            var property = new ListElement();
            foreach (var reportInfo in reports)
            {
                property.AddMessage(reportInfo);
            }
            AddMessage(ReportTags.Reports, property);

            // Reports is rebuilt from the list element through ReportInfoMessage.Convert, so the
            // input sequence is enumerated only once and the sender's view matches what a receiver
            // parses.
            Reports = new List<ReportInfoMessage>(property.Value.Select(ReportInfoMessage.Convert));
        }
        public GetFinishedReportSuccess(Message message):base(message)
        {
            if (HasTag(ReportTags.CreateTime))
            {
                CreateDateTime = GetElement<DateTimeElement>(ReportTags.CreateTime).Value;
            }
            Reports = new List<ReportInfoMessage>(GetElement<ListElement>(ReportTags.Reports).Value.Select(ReportInfoMessage.Convert));
        }

        public static new GetFinishedReportSuccess Convert(Message message)
        {
            if (message.Tag == ReportTags.GetFinishedReportSuccess)
            {
                return new GetFinishedReportSuccess(message);
            }
            return null;
        }
    }
}
