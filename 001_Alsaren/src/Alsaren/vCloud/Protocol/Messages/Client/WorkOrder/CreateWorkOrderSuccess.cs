/*
 * Reports a created work order as a message tagged WorkOrderTags.CreateWorkOrderSuccess: its id,
 * number, appointment time, source name, creation time and terminal info. The value constructor
 * writes each field under its own tag as it sets the property, and the Message constructor reads
 * the same tags back. Convert parses only messages whose tag matches and returns null otherwise.
 */
using System;
using Alsaren.IUS.Common.Transfer;
using Alsaren.vCloud.Protocol.Messages.Common;

namespace Alsaren.vCloud.Protocol.Messages.Client.WorkOrder
{
    internal class CreateWorkOrderSuccess : DictionaryMessage
    {
        public string WorkOrderId { get; }

        public int Number { get; }

        public TerminalBaseInfoMessage Terminal { get; private set; }

        public DateTime AppointmentTime { get; }

        public string SourceName { get; }

        public DateTime CreateTime { get; }

        public CreateWorkOrderSuccess(string workOrderId,
            int number, DateTime appointmentTime,
            string sourceName, DateTime createTime,
            TerminalBaseInfoMessage terminal)
            : base(WorkOrderTags.CreateWorkOrderSuccess)
        {
            WorkOrderId = workOrderId;
            AddMessage(WorkOrderTags.WorkOrderId, new StringElement(workOrderId));

            Number = number;
            AddMessage(WorkOrderTags.WorkOrderNumber, new IntegerElement(number));

            AppointmentTime = appointmentTime;
            AddMessage(WorkOrderTags.AppointmentTime, new DateTimeElement(appointmentTime));

            SourceName = sourceName;
            AddMessage(WorkOrderTags.WorkOrderSourceName, new StringElement(sourceName));

            CreateTime = createTime;
            AddMessage(WorkOrderTags.CreateTime, new DateTimeElement(createTime));

            Terminal = terminal;
            // The terminal is added as a nested message with no tag argument. The Message
            // constructor looks it up under CommonTags.TerminalInfo, so it must be stored under
            // that tag to be found.
            AddMessage(terminal);
        }

        public CreateWorkOrderSuccess(Message message) : base(message)
        {
            WorkOrderId = this.GetElement<StringElement>(WorkOrderTags.WorkOrderId).Value;
            Number = this.GetElement<IntegerElement>(WorkOrderTags.WorkOrderNumber).Value;
            AppointmentTime = this.GetElement<DateTimeElement>(WorkOrderTags.AppointmentTime).Value;
            SourceName = this.GetElement<StringElement>(WorkOrderTags.WorkOrderSourceName).Value;
            // CreateTime and AppointmentTime are both DateTimeElements, told apart only by their
            // tags, so mixing up the tags would swap the two times without any error.
            CreateTime = this.GetElement<DateTimeElement>(WorkOrderTags.CreateTime).Value;
            Terminal = TerminalBaseInfoMessage.Convert(GetMessage(CommonTags.TerminalInfo));
        }

        public static CreateWorkOrderSuccess Convert(Message message)
        {
            return message.Tag == WorkOrderTags.CreateWorkOrderSuccess ? new CreateWorkOrderSuccess(message) : null;
        }
    }
}
