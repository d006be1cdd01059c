/*
 * Request that updates an existing work order: its id, terminal, diagnosing doctor, appointment
 * time, patient, medical histories and chosen diagnosis package ids. The sending constructor
 * stores each value and writes it as a field. It nests the patient message directly and packs the
 * histories and the package ids into two ListElements. The receiving constructor reads every field
 * back without presence checks. Convert builds the object only for the UpdateWorkOrder tag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.WorkOrder
{
    /// <summary>
    /// 修改工单请求消息
    /// </summary>
    internal class ModifyWorkOrderRequest : DictionaryMessage
    {
        /// <summary>
        /// 工单
        /// </summary>
        public string Id { get; }

        /// <summary>
        /// 终端Id
        /// </summary>
        public string TerminalId { get; }

        /// <summary>
        /// 医生Id
        /// </summary>
        public string DoctorId { get; }

        /// <summary>
        /// 预约时间
        /// </summary>
        public DateTime AppointmentTime { get; }

        /// <summary>
        /// 病人
        /// </summary>
        public WorkOrderPatientMessage Patient { get; }

        /// <summary>
        /// 诊断套餐Id列表
        /// </summary>
        public IReadOnlyList<string> DiagnosisPackageIds { get; }

        /// <summary>
        /// 病人诊断历史消息
        /// </summary>
        public IEnumerable<WorkOrderPatientMedicalHistoryMessage> MedicalHistories { get; }

        /// <summary>
        /// 初始化修改工单请求消息
        /// </summary>
        public ModifyWorkOrderRequest(string workOrderId, string terminalId, string docterId, DateTime appointmentTime, IEnumerable<string> packageIds, WorkOrderPatientMessage patient, IEnumerable<WorkOrderPatientMedicalHistoryMessage> medicalHistories)
            : base(WorkOrderTags.UpdateWorkOrder)
        {
            Id = workOrderId;
            TerminalId = terminalId;
            DoctorId = docterId;
            AppointmentTime = appointmentTime;
            // MedicalHistories holds the caller's sequence reference itself, and the loop below
            // enumerates that same sequence to fill the list field.
            MedicalHistories = medicalHistories;
            Patient = patient;

            AddMessage(WorkOrderTags.WorkOrderId, new StringElement(workOrderId));
            AddMessage(WorkOrderTags.TerminalId, new StringElement(terminalId));
            AddMessage(WorkOrderTags.DiagnosisDoctorId, new StringElement(docterId));
            AddMessage(WorkOrderTags.AppointmentTime, new DateTimeElement(appointmentTime));
            // Histories are written as whole messages. On the receiving side they are converted
            // into a List, so after decoding MedicalHistories is a List rather than the caller's
            // original sequence.
            var medicalHistorysList = new ListElement();
            foreach (var medicalHistory in MedicalHistories)
            {
                medicalHistorysList.AddMessage(medicalHistory);
            }
            AddMessage(WorkOrderTags.MedicalRecords, medicalHistorysList);
            // The patient is added as a nested message, not under a named element. On decoding it
            // is found through GetMessage with the WorkOrderPatient tag.
            AddMessage(patient);
            var listElement = new ListElement();
            foreach (var packageId in packageIds)
            {
                // Each id is wrapped as a StringElement under the DiagnosisPackageId tag inside
                // the list. That is why both constructors read the entries back by casting
                // x.Element to StringElement.
                listElement.AddMessage(WorkOrderTags.DiagnosisPackageId, new StringElement(packageId));
            }

            // DiagnosisPackageIds is taken from the list element rather than from packageIds, so
            // it reflects exactly what was written into the message.
            DiagnosisPackageIds = new List<string>(listElement.Value.Select(x => ((StringElement)x.Element).Value));
            AddMessage(WorkOrderTags.DiagnosisPackageIds, listElement);
        }

        /// <summary>
        /// 初始化修改工单请求消息
        /// </summary>
        public ModifyWorkOrderRequest(Message message)
            : base(message)
        {
            // Every field is read with no HasTag check. A decoded message is therefore expected to
            // contain all seven fields that the sending constructor writes.
            Id = GetElement<StringElement>(WorkOrderTags.WorkOrderId).Value;
            TerminalId = GetElement<StringElement>(WorkOrderTags.TerminalId).Value;
            DoctorId = GetElement<StringElement>(WorkOrderTags.DiagnosisDoctorId).Value;
            AppointmentTime = GetElement<DateTimeElement>(WorkOrderTags.AppointmentTime).Value;
            MedicalHistories = GetElement<ListElement>(WorkOrderTags.MedicalRecords).Value.Select(WorkOrderPatientMedicalHistoryMessage.Convert).ToList();
            Patient = WorkOrderPatientMessage.Convert(GetMessage(WorkOrderTags.WorkOrderPatient));
            DiagnosisPackageIds = new List<string>(GetElement<ListElement>(WorkOrderTags.DiagnosisPackageIds).Value.Select(x => ((StringElement)x.Element).Value).ToList());
        }

        /// <summary>
        ///     转换消息类型
        /// </summary>
        /// <param name="message">原始消息</param>
        /// <returns>如果原始消息类型为 <see cref="WorkOrderTags.UpdateWorkOrder" /> ,得到结果为 <see cref="ModifyWorkOrderRequest" />。否则返回 null。</returns>
        public new static ModifyWorkOrderRequest Convert(Message message)
        {
            return message.Tag == WorkOrderTags.UpdateWorkOrder ? new ModifyWorkOrderRequest(message) : null;
        }
    }
}
