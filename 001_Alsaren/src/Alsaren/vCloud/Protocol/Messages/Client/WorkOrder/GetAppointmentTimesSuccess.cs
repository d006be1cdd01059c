/*
 * Answers an appointment-times request with a list of times and the server's current time. The
 * value constructor builds a list element of date elements, each tagged CreateTime, stores it
 * under AppointmentTimes, and adds the server time under CurrentServerDateTime. The Message
 * constructor reverses this, and Convert returns null for any other tag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.Transfer;
using Alsaren.vCloud.Protocol.Infrastructures;

namespace Alsaren.vCloud.Protocol.Messages.Client.WorkOrder
{
    internal class GetAppointmentTimesSuccess : DictionaryMessage
    {
        public DateTime CurrentServerDateTime { get; }

        public IReadOnlyList<DateTime> CreateTimes { get; }
        
        public GetAppointmentTimesSuccess(IEnumerable<DateTime> createTimes, DateTime currentServerDateTime)
            : base(WorkOrderTags.GetAppointmentTimesSuccess)
        {
            var listElemnt = new ListElement();
            foreach (var createTime in createTimes)
            {
                listElemnt.AddMessage(WorkOrderTags.CreateTime, new DateTimeElement(createTime));
            }
            AddMessage(WorkOrderTags.AppointmentTimes, listElemnt);
            // Read back from the list element, so it keeps the input order. An empty createTimes
            // gives an empty list element and an empty CreateTimes.
            CreateTimes = new List<DateTime>(listElemnt.Value.Select(x => ((DateTimeElement)x.Element).Value));
            CurrentServerDateTime = currentServerDateTime;
            AddMessage(WorkOrderTags.CurrentServerDateTime, new DateTimeElement(currentServerDateTime));
        }

        public GetAppointmentTimesSuccess(Message message) : base(message)
        {
            // Each entry's Element is cast directly to DateTimeElement, so an entry of any other
            // element type throws InvalidCastException.
            CreateTimes = new List<DateTime>(this.GetElement<ListElement>(WorkOrderTags.AppointmentTimes).Value.Select(x => ((DateTimeElement)x.Element).Value));
            CurrentServerDateTime = this.GetElement<DateTimeElement>(WorkOrderTags.CurrentServerDateTime).Value;
        }

        public static GetAppointmentTimesSuccess Convert(Message message)
        {
            return message.Tag == WorkOrderTags.GetAppointmentTimesSuccess ? new GetAppointmentTimesSuccess(message) : null;
        }
    }
}
