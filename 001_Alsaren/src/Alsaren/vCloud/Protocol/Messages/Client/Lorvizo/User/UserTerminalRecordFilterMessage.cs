/*
 * Extends the shared user filter with an organization id and a terminal id under the RecordFilter
 * tag. The base writes and reads the common criteria; this class adds its two fields. Convert
 * checks the tag and then calls the protected reading constructor.
 */
using System;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.Lorvizo.User
{
    internal class UserTerminalRecordFilterMessage : UserFilterMessage
    {
        public string OrganizationId { get; }

        public string TerminalId { get; }

        public UserTerminalRecordFilterMessage(string userId, DateTime createStartTime, DateTime createEndTime, string patientCardId, string patientFirstName, string patientLastName, string orgId, string terminalId)
            : base(LorvizoTags.RecordFilter, userId, createStartTime, createEndTime, patientCardId, patientFirstName, patientLastName)
        {
            OrganizationId = orgId;
            TerminalId = terminalId;

            // These use CommonTags, not LorvizoTags, and the reading constructor must use the
            // same tag set.
            AddMessage(CommonTags.OrganizationId, new StringElement(orgId));
            // Both ids are written as given; a null id goes straight into a StringElement.
            AddMessage(CommonTags.TerminalId, new StringElement(terminalId));
        }

        /// <summary>
        /// Protected, unlike the diagnosis filter's reading constructor, so outside code must go
        /// through Convert.
        /// </summary>
        protected UserTerminalRecordFilterMessage(Message message) : base(message)
        {
            OrganizationId = GetElement<StringElement>(CommonTags.OrganizationId).Value;
            TerminalId = GetElement<StringElement>(CommonTags.TerminalId).Value;
        }



        public static UserTerminalRecordFilterMessage Convert(Message message)
        {
            if (message.Tag == LorvizoTags.RecordFilter)
            {
                return new UserTerminalRecordFilterMessage(message);
            }
            return null;
        }
    }









}
