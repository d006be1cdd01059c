/*
 * Holds the criteria shared by the user filters: a user id, a start and end time, and the patient
 * card id and names. The public constructor takes the message tag from its caller, which decides
 * which subclass Convert will later accept it. The reading constructor is protected, and there is
 * no Convert here, so received filters are read only through a subclass.
 */
using System;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.Lorvizo.User
{
    internal class UserFilterMessage : DictionaryMessage
    {
        public string PatientLastName { get; }

        public string PatientFirstName { get; }

        public string PatientIdentityCardId { get; }

        public string UserId { get; }

        public DateTime StartDateTime { get; }

        public DateTime EndDateTime { get; }

        public UserFilterMessage(MessageTag tag, string userId, DateTime createStartTime, DateTime createEndTime, string patientCardId, string patientFirstName, string patientLastName)
            : base(tag)
        {
            // No check that the start is before the end, and the range is written exactly as
            // given.
            StartDateTime = createStartTime;
            EndDateTime = createEndTime;
            PatientLastName = patientLastName;
            PatientFirstName = patientFirstName;
            PatientIdentityCardId = patientCardId;
            UserId = userId;

            // The elements are written from the properties just set, so the message and the
            // properties hold the same values.
            AddMessage(LorvizoTags.StartDateTime, new DateTimeElement(StartDateTime));
            AddMessage(LorvizoTags.EndDateTime, new DateTimeElement(EndDateTime));
            // The card id is keyed by PatientId and the user id by RdAccountId; the reading
            // constructor below must use these same keys.
            AddMessage(LorvizoTags.PatientId, new StringElement(PatientIdentityCardId));
            AddMessage(LorvizoTags.LastName, new StringElement(PatientLastName));
            AddMessage(LorvizoTags.FirstName, new StringElement(PatientFirstName));
            AddMessage(LorvizoTags.RdAccountId, new StringElement(UserId));
        }

        /// <summary>
        /// Subclass reading constructors call this first, then read their own extra fields from the
        /// same dictionary.
        /// </summary>
        protected UserFilterMessage(Message message) : base(message)
        {
            StartDateTime  = GetElement<DateTimeElement>(LorvizoTags.StartDateTime).Value;
            EndDateTime    = GetElement<DateTimeElement>(LorvizoTags.EndDateTime).Value;
            PatientIdentityCardId = GetElement<StringElement>(LorvizoTags.PatientId).Value;
            PatientLastName       = GetElement<StringElement>(LorvizoTags.LastName).Value;
            PatientFirstName      = GetElement<StringElement>(LorvizoTags.FirstName).Value;
            UserId                = GetElement<StringElement>(LorvizoTags.RdAccountId).Value;
        }
    }



}
