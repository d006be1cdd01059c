/*
 * Requests the reports for a user and terminal record: both ids are written as string entries when
 * sending and read back, from the same keys, when a message with the GetReports tag is converted.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.Lorvizo.Reports
{
    internal class GetReportsRequest:DictionaryMessage
    {
        public string UserId { get; }
        public string TerminalRecordId { get; }

        public GetReportsRequest(string userId, string terminalRecordId):base(ReportTags.GetReports)
        {
            UserId = userId;
            AddMessage(ReportTags.RdAccountId, new StringElement(userId));
            TerminalRecordId = terminalRecordId;
            AddMessage(ReportTags.TerminalRecordId, new StringElement(terminalRecordId));
        }

        /// <summary>
        /// Both entries are read unconditionally, so an incoming message is expected to carry both
        /// the account id key and the terminal record id key.
        /// </summary>
        protected GetReportsRequest(Message message):base(message)
        {
            UserId = GetElement<StringElement>(ReportTags.RdAccountId).Value;
            TerminalRecordId = GetElement<StringElement>(ReportTags.TerminalRecordId).Value;
        }

        public static new GetReportsRequest Convert(Message message)
        {
            if (message.Tag == ReportTags.GetReports)
            {
                return new GetReportsRequest(message);
            }
            return null;
        }
    }
}
