/*
 * Represents a report: exam and update times, creator, performing and referring physicians, and a
 * nested patient record. The public constructor keeps each value in a property and writes it into
 * the dictionary. The protected reading constructor rebuilds them, and Convert accepts only the
 * Report tag. DiagnosisResultMessage nests one of these.
 */
using Alsaren.IUS.Common.Transfer;
using System;
using System.Text;

namespace Alsaren.vCloud.Protocol.Messages.Client.Lorvizo.User
{
    internal class ReportMessage : DictionaryMessage
    {
        public DateTime ExamDate { get; }

        public DateTime UpdateTime { get; }

        public string Creator { get; }

        public string PerformingPhysician { get; }

        public string ReferringPhysician { get; }

        public PatientDocMessage PatientInfo { get; private set; }

        public ReportMessage(PatientDocMessage patient, DateTime examDate, DateTime updateTime, string creator, string performingPhysician, string referringPhysician)
            : base(LorvizoTags.Report)
        {
            PatientInfo = patient;
            ExamDate = examDate;
            UpdateTime = updateTime;
            Creator = creator;
            PerformingPhysician = performingPhysician;
            ReferringPhysician = referringPhysician;
            // The patient is nested under LorvizoTags.Patient, which is the key the reading
            // constructor uses to fetch it.
            AddMessage(patient);

            AddMessage(LorvizoTags.ExamDate, new DateTimeElement(examDate));
            AddMessage(LorvizoTags.UpdateTime, new DateTimeElement(updateTime));
            // The creator is stored under LorvizoTags.Name and not a creator tag, and the reading
            // constructor uses the same key. The filter class uses ReportCreator for its own
            // creator field.
            AddMessage(LorvizoTags.Name, new StringElement(creator));
            AddMessage(LorvizoTags.PerformingPhysician, new StringElement(performingPhysician));
            AddMessage(LorvizoTags.ReferringPhysician, new StringElement(referringPhysician));

        }

        /// <summary>
        /// Protected, so code outside the class hierarchy reads reports only through Convert.
        /// </summary>
        protected ReportMessage(Message message) : base(message)
        {
            ExamDate = GetElement<DateTimeElement>(LorvizoTags.ExamDate).Value;
            UpdateTime = GetElement<DateTimeElement>(LorvizoTags.UpdateTime).Value;
            Creator = GetElement<StringElement>(LorvizoTags.Name).Value;
            PerformingPhysician = GetElement<StringElement>(LorvizoTags.PerformingPhysician).Value;
            ReferringPhysician = GetElement<StringElement>(LorvizoTags.ReferringPhysician).Value;

            // Read last although written first, since lookups go by tag and not by position.
            // PatientDocMessage.Convert yields null if the nested message has another tag.
            PatientInfo = PatientDocMessage.Convert(GetMessage(LorvizoTags.Patient));
        }

        public static ReportMessage Convert(Message message)
        {
            if (message.Tag == LorvizoTags.Report)
            {
                return new ReportMessage(message);
            }
            return null;
        }


    }
}
