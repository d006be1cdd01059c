/*
 * Extends the shared user filter with four diagnosis-result criteria: report creator, performing
 * physician, referring physician and terminal record id. The base writes the user id, date range
 * and patient fields under the tag passed to it. This class then adds its own four string
 * elements. The reading constructor runs the base reader first and then reads these four, and
 * Convert admits only ResultFilter messages.
 */
using System;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.Lorvizo.User
{
    internal class UserDiagnosisResultFilterMessage : UserFilterMessage
    {
        public string ReportCreator { get; }

        public string PerformingPhysician { get; }

        public string ReferringPhysician { get; }

        public string TerminalRecordId { get; }

        /// <summary>
        /// The filter's own tag comes from LorvizoTags.ResultFilter, and the reading side depends
        /// on it.
        /// </summary>
        public UserDiagnosisResultFilterMessage(string userId, DateTime createStartTime, DateTime createEndTime,
                                                string patientCardId, string patientFirstName, string patientLastName,
                                                string creator, string performingPhysician, string referringPhysician,
                                                string terminalRecordId)
                : base(LorvizoTags.ResultFilter, userId, createStartTime, createEndTime, patientCardId, patientFirstName, patientLastName)
        {
            ReportCreator = creator;
            PerformingPhysician = performingPhysician;
            ReferringPhysician = referringPhysician;
            TerminalRecordId = terminalRecordId;

            // Uses ReportCreator as the key, which differs from the Name tag that ReportMessage
            // uses for its creator. Filter and report entries are therefore not interchangeable.
            AddMessage(LorvizoTags.ReportCreator, new StringElement(creator));
            AddMessage(LorvizoTags.PerformingPhysician, new StringElement(performingPhysician));
            AddMessage(LorvizoTags.ReferringPhysician, new StringElement(referringPhysician));
            AddMessage(LorvizoTags.TerminalRecordId, new StringElement(terminalRecordId));
        }

        /// <summary>
        /// Public and without a tag check, so passing a message tagged RecordFilter reaches the
        /// base reader and then looks for fields that message does not hold.
        /// </summary>
        public UserDiagnosisResultFilterMessage(Message message) : base(message)
        {
            ReportCreator = GetElement<StringElement>(LorvizoTags.ReportCreator).Value;
            PerformingPhysician = GetElement<StringElement>(LorvizoTags.PerformingPhysician).Value;
            ReferringPhysician = GetElement<StringElement>(LorvizoTags.ReferringPhysician).Value;
            TerminalRecordId = GetElement<StringElement>(LorvizoTags.TerminalRecordId).Value;
        }

        public static UserDiagnosisResultFilterMessage Convert(Message message)
        {
            if (message.Tag == LorvizoTags.ResultFilter)
            {
                return new UserDiagnosisResultFilterMessage(message);
            }
            return null;
        }
    }

}
