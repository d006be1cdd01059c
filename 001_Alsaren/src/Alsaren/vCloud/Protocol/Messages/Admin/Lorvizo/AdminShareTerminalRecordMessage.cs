/*
 * Represents one terminal record shared with a receiving admin. It joins exam identifiers, a
 * creation time, optional patient data, the terminal and organization the record belongs to, and a
 * selection flag. The public constructor stores scalars as tagged elements and embeds the patient,
 * terminal and organization messages as nested messages. The private constructor, reached through
 * Convert, reads the scalars by tag and converts the nested messages back. Patient is written only
 * when present and read only when the PatientInfo tag exists; Terminal and Organization are
 * handled without such a check.
 */
namespace Alsaren.vCloud.Protocol.Messages.Admin.Lorvizo
{
    using System;
    using Alsaren.IUS.Common.Transfer;
    using Alsaren.vCloud.Protocol.Messages.Common;

    internal class AdminShareTerminalRecordMessage : DictionaryMessage
    {

        public string Id { get; }

        public string ReceiveAdminName { get; }

        public string ExamId { get; }

        public string AccessionNumber { get; }

        public TerminalRecordPatientMessage Patient { get; }

        public DateTime CreateTime { get; }

        public TerminalBaseInfoMessage Terminal { get; }

        public OrganBaseInfoMessage Organization { get; }

        public bool IsSelected { get; }

        public AdminShareTerminalRecordMessage(
            string id,
            string receiveAdminName,
            string examId,
            string accessionNumber,
            DateTime createTime,
            TerminalRecordPatientMessage patient,
            TerminalBaseInfoMessage terminal,
            OrganBaseInfoMessage organization,
            bool isSelected = false)
            : base(AdminTags.AdminShareTerminalRecord)
        {
            Id = id;
            AddMessage(AdminTags.ID, new StringElement(id));

            ReceiveAdminName = receiveAdminName;
            AddMessage(AdminTags.ReceiveAdminName, new StringElement(receiveAdminName));

            ExamId = examId;
            AddMessage(AdminTags.ExamId, new StringElement(examId));

            AccessionNumber = accessionNumber;
            AddMessage(AdminTags.AccessionNumber, new StringElement(accessionNumber));

            CreateTime = createTime;
            AddMessage(AdminTags.CreateTime, new DateTimeElement(createTime));

            Patient = patient;
            // A null patient is skipped, so the outgoing message has no nested patient message and
            // the reading side leaves Patient null.
            if (patient != null)
            {
                AddMessage(patient);
            }
            
            Terminal = terminal;
            // Terminal and organization are added as nested messages without a separate tag
            // argument. The reading constructor looks them up under CommonTags.TerminalInfo and
            // CommonTags.OrganizationInfo.
            AddMessage(terminal);

            Organization = organization;
            AddMessage(organization);

            IsSelected = isSelected;
            // IsSelected travels under AdminTags.IsShare and is false when the caller omits the
            // argument.
            AddMessage(AdminTags.IsShare, new BoolElement(isSelected));
        }

        private AdminShareTerminalRecordMessage(Message message) : base(message)
        {
            Id = GetElement<StringElement>(AdminTags.ID).Value;
            ReceiveAdminName = GetElement<StringElement>(AdminTags.ReceiveAdminName).Value;
            ExamId = GetElement<StringElement>(AdminTags.ExamId).Value;
            AccessionNumber = GetElement<StringElement>(AdminTags.AccessionNumber).Value;

            // Checking the tag first keeps a message without patient data readable, matching the
            // null check in the public constructor.
            if (HasTag(AdminTags.PatientInfo))
            {
                Patient = TerminalRecordPatientMessage.Convert(GetMessage(AdminTags.PatientInfo));
            }

            CreateTime = GetElement<DateTimeElement>(AdminTags.CreateTime).Value;
            Terminal = TerminalBaseInfoMessage.Convert(GetMessage(CommonTags.TerminalInfo));
            Organization = OrganBaseInfoMessage.Convert(GetMessage(CommonTags.OrganizationInfo));
            IsSelected = GetElement<BoolElement>(AdminTags.IsShare).Value;
        }

        public static AdminShareTerminalRecordMessage Convert(Message message)
        {
            if (message.Tag == AdminTags.AdminShareTerminalRecord)
            {
                return new AdminShareTerminalRecordMessage(message);
            }

            return null;
        }
    }

}
