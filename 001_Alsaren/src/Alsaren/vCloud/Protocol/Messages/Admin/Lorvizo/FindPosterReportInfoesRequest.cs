/*
 * Asks for a filtered page of poster reports. The request holds the page index and size, the
 * creating admin's id, a start and end date, the patient id and names, a state value and a config
 * name. The constructor stores each value as a property and also as a tagged element of the
 * FindPosterReportInfoes message. The public message constructor, or Convert, reads every element
 * back into its property.
 */
using System;
using Alsaren.IUS.Common.Transfer;
using Alsaren.vCloud.Protocol;

namespace Alsaren.vCloud.Protocol.Messages.Admin.Lorvizo
{
    class FindPosterReportInfoesRequest : DictionaryMessage
    {
        public int PageIndex { get; }
        public int PageSize { get; }
        public string CreateAdminId { get; }

        /// <summary>
        /// These filter properties have public setters, but the elements are written only in the
        /// constructor. Setting a property later changes only the property, and the sent message
        /// keeps the original values.
        /// </summary>
        public string PatientId { get; set; }
        public string PatientFirstName { get; set; }
        public string PatientLastName { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public int State { get; set; }
        public string ConfigName { get; set; }

        public FindPosterReportInfoesRequest(string createAdminId, int pageIndex, int pageSize, DateTime startDateTime, DateTime endDateTime, string patientId, string patientFirstName, string patientLastName, int state, string configName)
            : base(AdminTags.FindPosterReportInfoes)
        {
            PageIndex = pageIndex;
            PageSize = pageSize;
            CreateAdminId = createAdminId;

            // Each value is stored twice: as a property for local reads and as an element for the
            // wire. Both must change together when a field is added or renamed.
            AddMessage(AdminTags.PageIndex, new IntegerElement(pageIndex));
            AddMessage(AdminTags.PageSize, new IntegerElement(pageSize));
            AddMessage(AdminTags.AdminId, new StringElement(createAdminId));

            StartDate = startDateTime;
            EndDate = endDateTime;
            PatientId = patientId;
            PatientFirstName = patientFirstName;
            PatientLastName = patientLastName;
            State = state;
            ConfigName = configName;

            AddMessage(AdminTags.StartDate, new DateTimeElement(startDateTime));
            AddMessage(AdminTags.EndDate, new DateTimeElement(endDateTime));
            AddMessage(AdminTags.PatientId, new StringElement(patientId));
            AddMessage(AdminTags.PatientFirstName, new StringElement(patientFirstName));
            AddMessage(AdminTags.PatientLastName, new StringElement(patientLastName));
            AddMessage(AdminTags.ReportPosterState, new IntegerElement(state));
            // The config name travels under the generic AdminTags.Name tag, which the decoding
            // constructor must match.
            AddMessage(AdminTags.Name, new StringElement(configName));
        }

        /// <summary>
        /// Reads every element that the sending constructor writes, so a message missing one of
        /// these tags cannot fill this request.
        /// </summary>
        public FindPosterReportInfoesRequest(Message message)
            : base(message)
        {
            PageIndex = GetElement<IntegerElement>(AdminTags.PageIndex).Value;
            PageSize = GetElement<IntegerElement>(AdminTags.PageSize).Value;
            CreateAdminId = GetElement<StringElement>(AdminTags.AdminId).Value;
            StartDate = GetElement<DateTimeElement>(AdminTags.StartDate).Value;
            EndDate = GetElement<DateTimeElement>(AdminTags.EndDate).Value;
            PatientId = GetElement<StringElement>(AdminTags.PatientId).Value;
            PatientFirstName = GetElement<StringElement>(AdminTags.PatientFirstName).Value;
            PatientLastName = GetElement<StringElement>(AdminTags.PatientLastName).Value;
            State = GetElement<IntegerElement>(AdminTags.ReportPosterState).Value;
            ConfigName = GetElement<StringElement>(AdminTags.Name).Value;
        }

        public new static FindPosterReportInfoesRequest Convert(Message message)
        {
            // Only a FindPosterReportInfoes message is decoded; anything else gives null.
            if (message.Tag == AdminTags.FindPosterReportInfoes)
            {
                return new FindPosterReportInfoesRequest(message);
            }

            return null;
        }
    }
}
