/*
 * Represents one diagnosis result: an id, a terminal record id, a creation time and a nested
 * report. The public constructor writes each value into the dictionary and keeps it in a property.
 * The private constructor rebuilds the properties from a received Message, and Convert accepts
 * only messages tagged DiagnosisResult. FindUserDiagnosisResultsResult carries lists of these.
 */
using System;
using Alsaren.IUS.Common.Transfer;


namespace Alsaren.vCloud.Protocol.Messages.Client.Lorvizo.User
{
    internal class DiagnosisResultMessage : DictionaryMessage
    {
        public string Id { get; }

        public ReportMessage ReportContent { get; }

        public string TerminalRecordId { get; }

        public DateTime CreateTime { get; }

        public DiagnosisResultMessage(string id,
                                 ReportMessage content,
                                 string terminalrecordId,
                                 DateTime createTime)
            : base(LorvizoTags.DiagnosisResult)
        {
            Id = id;
            AddMessage(LorvizoTags.ID, new StringElement(id));

            ReportContent = content;
            // The report is added as a nested message under its own tag, which is why the reading
            // constructor fetches it by LorvizoTags.Report and not as an element.
            AddMessage(content);

            TerminalRecordId = terminalrecordId;
            AddMessage(LorvizoTags.TerminalRecordId, new StringElement(terminalrecordId));

            CreateTime = createTime;
            AddMessage(LorvizoTags.CreateTime, new DateTimeElement(createTime));
        }

        private DiagnosisResultMessage(Message message) : base(message)
        {
            Id = GetElement<StringElement>(LorvizoTags.ID).Value;
            // ReportMessage.Convert returns null when the nested message is not tagged Report, so
            // ReportContent can be null on the reading side.
            ReportContent = ReportMessage.Convert(GetMessage(LorvizoTags.Report));
            TerminalRecordId = GetElement<StringElement>(LorvizoTags.TerminalRecordId).Value;
            CreateTime = GetElement<DateTimeElement>(LorvizoTags.CreateTime).Value;
        }

        /// <summary>
        /// Also used as the selector that turns each list entry into a typed result; an entry with
        /// another tag becomes null.
        /// </summary>
        public static DiagnosisResultMessage Convert(Message message)
        {
            if (message.Tag == LorvizoTags.DiagnosisResult)
            {
                return new DiagnosisResultMessage(message);
            }
            return null;
        }
    }







}
