/*
 * One terminal exam record as carried in record lists: id, creation time, terminal and
 * organization descriptions, and patient and exam fields, each stored as its own element. The
 * building constructor sets each property and adds a matching element. The private constructor,
 * reached through Convert, reads them back by the same tags. GetRecordsSuccess parses each of its
 * list entries this way.
 */
using System;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.Lorvizo.TerminialReords
{
    internal class ExamRecordMessage : DictionaryMessage
    {
        /// <summary>
        /// Id, CreateTime and OrganizationDesc have setters. Assigning them after construction
        /// changes only the property; the element added in the constructor keeps the original
        /// value.
        /// </summary>
        public string Id { get; set; }

        public DateTime CreateTime { get; set; }

        public string TerminalDesc { get; }

        public string OrganizationDesc { get; set; }

        public string PatientId { get; }

        public string PatientFirstName { get; }

        public string PatientLastName { get; }

        public string ExamId { get; }

        public string AccessionNumber { get; }

        /// <summary>
        /// firstName and lastName are stored under the FirstName and LastName tags and exposed as
        /// PatientFirstName and PatientLastName.
        /// </summary>
        public ExamRecordMessage(string recordId, DateTime createTime, string terminalDesc, string organizationDesc, string patientId, string firstName, string lastName, string examId, string accessionNumber) : base(LorvizoTags.TerminalRecord)
        {
            Id = recordId;
            CreateTime = createTime;
            AddMessage(LorvizoTags.TerminalRecordId, new StringElement(recordId));
            AddMessage(LorvizoTags.CreateTime, new DateTimeElement(createTime));

            TerminalDesc = terminalDesc;
            OrganizationDesc = organizationDesc;
            // The two descriptions use CommonTags keys, while the other fields use LorvizoTags, so
            // a reader has to look them up under CommonTags.
            AddMessage(CommonTags.TerminalDescription, new StringElement(terminalDesc));
            AddMessage(CommonTags.OrganizationDescription, new StringElement(organizationDesc));

            PatientId = patientId;
            PatientFirstName = firstName;
            PatientLastName = lastName;
            ExamId = examId;
            AccessionNumber = accessionNumber;

            AddMessage(LorvizoTags.PatientId, new StringElement(patientId));
            AddMessage(LorvizoTags.FirstName, new StringElement(firstName));
            AddMessage(LorvizoTags.LastName, new StringElement(lastName));
            AddMessage(LorvizoTags.ExamId, new StringElement(examId));
            AddMessage(LorvizoTags.AccessionNumber, new StringElement(accessionNumber));
        }


        /// <summary>
        /// The same tags as the building constructor are used here. Any change to a tag must be
        /// made in both constructors.
        /// </summary>
        private ExamRecordMessage(Message message) : base(message)
        {
            CreateTime = GetElement<DateTimeElement>(LorvizoTags.CreateTime).Value;
            Id = GetElement<StringElement>(LorvizoTags.TerminalRecordId).Value;

            TerminalDesc = GetElement<StringElement>(CommonTags.TerminalDescription).Value;
            OrganizationDesc = GetElement<StringElement>(CommonTags.OrganizationDescription).Value;

            PatientId = GetElement<StringElement>(LorvizoTags.PatientId).Value;
            PatientFirstName = GetElement<StringElement>(LorvizoTags.FirstName).Value;
            PatientLastName = GetElement<StringElement>(LorvizoTags.LastName).Value;
            ExamId = GetElement<StringElement>(LorvizoTags.ExamId).Value;
            AccessionNumber = GetElement<StringElement>(LorvizoTags.AccessionNumber).Value;
        }

        public static ExamRecordMessage Convert(Message message)
        {
            if (message.Tag != LorvizoTags.TerminalRecord)
            {
                return null;
            }
            return new ExamRecordMessage(message);
        }
    }
}
