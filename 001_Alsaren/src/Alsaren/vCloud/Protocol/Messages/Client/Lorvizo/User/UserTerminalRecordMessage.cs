/*
 * Represents one terminal record row as returned in search results. It holds the record id,
 * organization and terminal names, patient card id and names, creation time, and comment and
 * report counts. Each public constructor step assigns a property and writes the matching element.
 * The reading constructor looks each one up by the same key. Convert accepts only
 * UserTerminalRecord messages, and FindUserTerminalRecordsResult uses it as the selector for its
 * list entries.
 */
using Alsaren.IUS.Common.Transfer;
using System;

namespace Alsaren.vCloud.Protocol.Messages.Client.Lorvizo.User
{
    internal class UserTerminalRecordMessage : DictionaryMessage
    {
        public string RecordId { get; }

        public string OrganizationName { get; }

        public string TerminalName { get; }

        public string PatientCardId { get; }

        public string PatientFirstName { get; }

        public string PatientLastName { get; }

        public DateTime CreateTime { get; }

        public int CommentCount { get; }

        public int ReportCount { get; }

        public UserTerminalRecordMessage(string recordId, string orgName, string terminalName,
                                         string patientCardId, string firstName, string lastName,
                                         DateTime createTime, int commentCount, int reportCount)

                : base(LorvizoTags.UserTerminalRecord)
        {
            RecordId = recordId;
            // The record id goes under the generic ID tag, the same key DiagnosisResultMessage
            // uses for its own id.
            AddMessage(LorvizoTags.ID, new StringElement(recordId));

            OrganizationName = orgName;
            // The organization and terminal names use CommonTags, while the rest of the fields use
            // LorvizoTags.
            AddMessage(CommonTags.OrganizationName, new StringElement(orgName));

            TerminalName = terminalName;
            AddMessage(CommonTags.TerminalName, new StringElement(terminalName));

            PatientCardId = patientCardId;
            // The patient card id is keyed by PatientId, matching how the user filters store their
            // patient card id.
            AddMessage(LorvizoTags.PatientId, new StringElement(patientCardId));

            PatientFirstName = firstName;
            AddMessage(LorvizoTags.FirstName, new StringElement(firstName));

            PatientLastName = lastName;
            AddMessage(LorvizoTags.LastName, new StringElement(lastName));

            CreateTime = createTime;
            AddMessage(LorvizoTags.CreateTime, new DateTimeElement(createTime));

            CommentCount = commentCount;
            // The counts are written as plain integers with no range check, so a negative value is
            // carried through unchanged.
            AddMessage(LorvizoTags.CommentCount, new IntegerElement(commentCount));

            ReportCount = reportCount;
            AddMessage(LorvizoTags.ReportCount, new IntegerElement(reportCount));
        }

        /// <summary>
        /// Public with no tag check of its own, so it reads whatever message it is given. Convert
        /// is the path that enforces the UserTerminalRecord tag.
        /// </summary>
        public UserTerminalRecordMessage(Message message) : base(message)
        {
            RecordId = GetElement<StringElement>(LorvizoTags.ID).Value;

            OrganizationName = GetElement<StringElement>(CommonTags.OrganizationName).Value;

            TerminalName = GetElement<StringElement>(CommonTags.TerminalName).Value;

            PatientCardId = GetElement<StringElement>(LorvizoTags.PatientId).Value;
            PatientFirstName = GetElement<StringElement>(LorvizoTags.FirstName).Value;
            PatientLastName = GetElement<StringElement>(LorvizoTags.LastName).Value;

            CreateTime = GetElement<DateTimeElement>(LorvizoTags.CreateTime).Value;

            CommentCount = GetElement<IntegerElement>(LorvizoTags.CommentCount).Value;

            ReportCount = GetElement<IntegerElement>(LorvizoTags.ReportCount).Value;
        }

        /// <summary>
        /// Returns null for other tags, so a mixed list produces null entries rather than an
        /// exception here.
        /// </summary>
        public static UserTerminalRecordMessage Convert(Message message)
        {
            if (message.Tag == LorvizoTags.UserTerminalRecord)
            {
                return new UserTerminalRecordMessage(message);
            }
            return null;
        }



    }



}
