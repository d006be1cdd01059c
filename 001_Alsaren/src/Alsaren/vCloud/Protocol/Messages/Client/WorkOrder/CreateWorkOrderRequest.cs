/*
 * Carries the data for creating a work order as a dictionary message tagged
 * WorkOrderTags.CreateWorkOrder. The value constructor sets each property and writes a matching
 * typed element under its own tag. The Message constructor reads those tags back into the same
 * properties, and Convert takes that path only when the tag matches. Both constructors must agree
 * on tags and element types, or a received message will not read back what was sent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.Transfer;
using Alsaren.vCloud.Protocol.Infrastructures;

namespace Alsaren.vCloud.Protocol.Messages.Client.WorkOrder
{
    internal class CreateWorkOrderRequest : DictionaryMessage
    {
        public string TerminalId { get; }

        public string OrganizationId { get; }

        public string DoctorId { get; }

        public DateTime AppointmentTime { get; }

        public IReadOnlyList<string> DiagnosisPackageIds { get; }

        public WorkOrderPatientMessage Patient { get; }

        public WorkOrderSource Source { get; }

        public string SourceId { get; }

        public IEnumerable<WorkOrderPatientMedicalHistoryMessage> MedicalHistories { get; }

        public CreateWorkOrderRequest(string organizationId,
            string terminalId, string doctorId, DateTime appointTime,
            IEnumerable<string> packageIds,
            WorkOrderPatientMessage patient,
            WorkOrderSource source, string sourceId,
            IEnumerable<WorkOrderPatientMedicalHistoryMessage> medicalHistories)
            : base(WorkOrderTags.CreateWorkOrder)
        {
            OrganizationId = organizationId;
            TerminalId = terminalId;
            DoctorId = doctorId;
            AppointmentTime = appointTime;
            Source = source;
            SourceId = sourceId;
            // Keeps the caller's sequence itself, not a copy; the message gets its own elements
            // from the loop below.
            MedicalHistories = medicalHistories;

            AddMessage(WorkOrderTags.OrganizationId, new StringElement(organizationId));
            AddMessage(WorkOrderTags.TerminalId, new StringElement(terminalId));
            AddMessage(WorkOrderTags.DiagnosisDoctorId, new StringElement(doctorId));
            AddMessage(WorkOrderTags.AppointmentTime, new DateTimeElement(appointTime));
            // The enum is sent as its int value and cast back on receipt. C# accepts any int in
            // that cast, even one that matches no WorkOrderSource member.
            AddMessage(WorkOrderTags.WorkOrderSource, new IntegerElement((int)source));
            AddMessage(WorkOrderTags.SourceId, new StringElement(sourceId));

            var medicalHistoryListElement = new ListElement();
            foreach (var medicalHistory in MedicalHistories)
            {
                medicalHistoryListElement.AddMessage(medicalHistory);
            }
            AddMessage(WorkOrderTags.MedicalRecords, medicalHistoryListElement);


            var packageListElement = new ListElement();
            foreach (var package in packageIds)
            {
                packageListElement.AddMessage(WorkOrderTags.DiagnosisPackageId, new StringElement(package));
            }
            // Read back from the list element, so it matches what was stored. For example, ids "a"
            // and "b" give two DiagnosisPackageId string elements and a property of ["a", "b"], in
            // that order.
            DiagnosisPackageIds = new List<string>(packageListElement.Value.Select(x => ((StringElement)x.Element).Value));
            AddMessage(WorkOrderTags.DiagnosisPackageIds, packageListElement);

            Patient = patient;
            // Added last and found again by WorkOrderTags.WorkOrderPatient, so the round trip
            // works only if the patient message is stored under that tag.
            AddMessage(patient);
        }

        public CreateWorkOrderRequest(Message message) : base(message)
        {
            OrganizationId = this.GetElement<StringElement>(WorkOrderTags.OrganizationId).Value;
            TerminalId = this.GetElement<StringElement>(WorkOrderTags.TerminalId).Value;
            DoctorId = this.GetElement<StringElement>(WorkOrderTags.DiagnosisDoctorId).Value;
            AppointmentTime = this.GetElement<DateTimeElement>(WorkOrderTags.AppointmentTime).Value;
            Source = (WorkOrderSource)this.GetElement<IntegerElement>(WorkOrderTags.WorkOrderSource).Value;
            SourceId = this.GetElement<StringElement>(WorkOrderTags.SourceId).Value;
            MedicalHistories = this.GetElement<ListElement>(WorkOrderTags.MedicalRecords).Value.Select(WorkOrderPatientMedicalHistoryMessage.Convert).ToList();
            DiagnosisPackageIds = this.GetElement<ListElement>(WorkOrderTags.DiagnosisPackageIds).Value.Select(x => ((StringElement)x.Element).Value).ToList();
            Patient = WorkOrderPatientMessage.Convert(GetMessage(WorkOrderTags.WorkOrderPatient));
        }

        public static CreateWorkOrderRequest Convert(Message message)
        {
            // A null result means the message is of another kind and nothing was parsed.
            return message.Tag == WorkOrderTags.CreateWorkOrder ? new CreateWorkOrderRequest(message) : null;
        }
    }
}
