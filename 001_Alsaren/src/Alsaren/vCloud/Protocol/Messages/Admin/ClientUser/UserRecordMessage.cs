/*
 * Describes one user record entry as a tagged message under the UserRecord tag. It is built either
 * from field values or, through Convert, from a received Message. The public constructor writes
 * each field as an element, and the private one reads the same tags back.
 */
using System;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Admin.ClientUser
{
    class UserRecordMessage : DictionaryMessage
    {
        public string TerminalRecordId { get; }

        public string PatientId { get; }

        public string PatientName { get; }
        public string Description { get; }

        public DateTime CreateTime { get; }

        public UserRecordMessage(string terminalRecordId, string patientId, string patientName, string description, DateTime createTime) :
            base(AdminTags.UserRecord)
        {
            TerminalRecordId = terminalRecordId;
            PatientId = patientId;
            PatientName = patientName;
            Description = description;
            CreateTime = createTime;
            AddMessage(AdminTags.TerminalRecordId, new StringElement(terminalRecordId));
            AddMessage(AdminTags.PatientId, new StringElement(patientId));
            // The patient name travels under the PatientLastName tag and the description under
            // ApplyDescription, so readers of this message must look up those tags rather than
            // ones named after the properties.
            AddMessage(AdminTags.PatientLastName, new StringElement(patientName));
            AddMessage(AdminTags.ApplyDescription, new StringElement(description));
            AddMessage(AdminTags.CreateTime, new DateTimeElement(createTime));
        }

        private UserRecordMessage(Message message)
            : base(message)
        {
            TerminalRecordId = GetElement<StringElement>(AdminTags.TerminalRecordId).Value;
            PatientId = GetElement<StringElement>(AdminTags.PatientId).Value;
            PatientName = GetElement<StringElement>(AdminTags.PatientLastName).Value;
            Description = GetElement<StringElement>(AdminTags.ApplyDescription).Value;
            CreateTime = GetElement<DateTimeElement>(AdminTags.CreateTime).Value;
        }

        public static UserRecordMessage Convert(Message message)
        {
            // Any other tag gives null, so callers must check the result.
            if (message.Tag != AdminTags.UserRecord)
            {
                return null;
            }
            return new UserRecordMessage(message);
        }
    }
}
