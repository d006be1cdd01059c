/*
 * Represents a patient record with an id, first and last names, and an optional birthday and sex.
 * The public constructor writes the three strings always and writes the two optional fields only
 * when they have a value. The private reading constructor checks HasTag before reading each
 * optional field, so absent values stay null. Convert accepts only messages tagged Patient.
 */
using Alsaren.IUS.Common.Transfer;
using System;

namespace Alsaren.vCloud.Protocol.Messages.Client.Lorvizo.User
{
    internal class PatientDocMessage : DictionaryMessage
    {
        public string PatientId { get; }

        public string FirstName { get; }

        public string LastName { get; }

        public DateTime? Birthday { get; }

        public bool? IsMale { get; }

        public PatientDocMessage(string patientId, string firstName, string lastName, DateTime? birthday, bool? isMale) : base(LorvizoTags.Patient)
        {
            PatientId = patientId;
            FirstName = firstName;
            LastName = lastName;
            Birthday = birthday;
            IsMale = isMale;

            AddMessage(LorvizoTags.PatientId, new StringElement(patientId));
            AddMessage(LorvizoTags.FirstName, new StringElement(firstName));
            AddMessage(LorvizoTags.LastName, new StringElement(lastName));
            // Omitting the tag is how null is carried. For example, birthday null and isMale false
            // writes IsMale=false and no Birthday entry.
            if (birthday.HasValue)
            {
                AddMessage(LorvizoTags.Birthday, new DateTimeElement(birthday.Value));
            }
            // Uses HasValue and not the bool itself, so false is still written and stays distinct
            // from unknown.
            if (isMale.HasValue)
            {
                AddMessage(LorvizoTags.IsMale, new BoolElement(isMale.Value));
            }


        }

        private PatientDocMessage(Message message) : base(message)
        {
            PatientId = GetElement<StringElement>(LorvizoTags.PatientId).Value;
            FirstName = GetElement<StringElement>(LorvizoTags.FirstName).Value;
            LastName = GetElement<StringElement>(LorvizoTags.LastName).Value;
            // Without this check an absent optional field would be read as a missing element. With
            // it, Birthday keeps its default of null.
            if (HasTag(LorvizoTags.Birthday))
            {
                Birthday = GetElement<DateTimeElement>(LorvizoTags.Birthday).Value;
            }
            if (HasTag(LorvizoTags.IsMale))
            {
                IsMale = GetElement<BoolElement>(LorvizoTags.IsMale).Value;
            }



        }

        public static PatientDocMessage Convert(Message message)
        {
            if (message.Tag == LorvizoTags.Patient)
            {
                return new PatientDocMessage(message);
            }
            return null;
        }


    }
}
