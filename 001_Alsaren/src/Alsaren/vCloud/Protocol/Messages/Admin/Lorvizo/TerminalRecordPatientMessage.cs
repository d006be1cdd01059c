/*
 * Carries a patient's identity card id and first and last names as a PatientInfo message. The
 * public constructor writes the message, and the private one reads it back through Convert.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Admin.Lorvizo
{
    class TerminalRecordPatientMessage : DictionaryMessage
    {
        /// <summary>
        /// 身份证号
        /// </summary>
        public string IdentityCardId { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public TerminalRecordPatientMessage(string id, string firstName, string lastName)
            : base(AdminTags.PatientInfo)
        {
            IdentityCardId = id;
            FirstName = firstName;
            LastName = lastName;
            // The id argument is written under the IdentityCardId tag, the same tag the reading
            // constructor uses to fill the IdentityCardId property.
            AddMessage(AdminTags.IdentityCardId, new StringElement(id));
            AddMessage(AdminTags.FirstName, new StringElement(firstName));
            AddMessage(AdminTags.LastName, new StringElement(lastName));
        }

        private TerminalRecordPatientMessage(Message message)
            : base(message)
        {
            IdentityCardId = GetElement<StringElement>(AdminTags.IdentityCardId).Value;
            FirstName = GetElement<StringElement>(AdminTags.FirstName).Value;
            LastName = GetElement<StringElement>(AdminTags.LastName).Value;
        }

        public static TerminalRecordPatientMessage Convert(Message message)
        {
            // A message with another tag yields null rather than an exception.
            if (message.Tag == AdminTags.PatientInfo)
            {
                return new TerminalRecordPatientMessage(message);
            }
            return null;
        }
    }
}
