/*
 * Represents a work order, which combines scalar fields, a nested patient, organization and
 * terminal, and two lists of child messages. The building constructor keeps each value as a
 * property and writes it under a tag, and it writes the lists as ListElements of child messages.
 * The message constructor reads the same tags back and turns each list entry into its typed form
 * through that type's Convert. DiagnosisPackages is filled by that same conversion path in both
 * constructors. Convert returns null unless the tag is WorkOrder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.Transfer;
using Alsaren.vCloud.Protocol.Infrastructures;
using Alsaren.vCloud.Protocol.Messages.Common;

namespace Alsaren.vCloud.Protocol.Messages.Client.WorkOrder
{
    /// <summary>
    /// 工单信息
    /// </summary>
    /// <inheritdoc />
    public class WorkOrderMessage : DictionaryMessage
    {
        /// <summary>
        /// 工单Id
        /// </summary>
        public string Id { get; }

        /// <summary>
        /// 预约时间（影像预约时间）
        /// </summary>
        public DateTime AppointmentTime { get; }

        /// <summary>
        /// 门诊号
        /// </summary>
        public int Number { get; }

        /// <summary>
        /// 来源Id（结合Source字段值解读Id含义）
        /// </summary>
        public string SourceId { get; }

        /// <summary>
        /// 来源名称
        /// </summary>
        public string SourceName { get; }

        /// <summary>
        /// 申请医生ID
        /// </summary>
        public string DoctorId { get; }

        /// <summary>
        /// 病史记录
        /// </summary>
        public string MedicalRecord { get; }

        /// <summary>
        /// 工单来源
        /// </summary>
        /// <inheritdoc cref="WorkOrderSource"/>
        public WorkOrderSource Source { get; }

        /// <summary>
        /// 工单状态
        /// </summary>
        /// <inheritdoc cref="WorkOrderState"/>
        public WorkOrderState State { get; }

        /// <summary>
        /// 医疗机构
        /// </summary>
        public OrganBaseInfoMessage Organization { get; }

        /// <summary>
        /// 接收工单的终端
        /// </summary>
        public TerminalBaseInfoMessage Terminal { get; }

        /// <summary>
        /// 检查人员
        /// </summary>
        public WorkOrderPatientMessage Patient { get; }

        /// <summary>
        /// 诊断包
        /// </summary>
        public IReadOnlyList<WorkOrderDiagPkgMessage> DiagnosisPackages { get; }

        /// <summary>
        /// 病史记录
        /// </summary>
        public IReadOnlyList<WorkOrderPatientMedicalHistoryMessage> MedicalHistories { get; }

        /// <summary>
        /// 创建一个新的实例
        /// </summary>
        /// <param name="id"></param>
        /// <param name="appointTime"></param>
        /// <param name="number"></param>
        /// <param name="sourceId"></param>
        /// <param name="sourceName"></param>
        /// <param name="doctorId"></param>
        /// <param name="medicalRecord"></param>
        /// <param name="source"></param>
        /// <param name="state"></param>
        /// <param name="patient"></param>
        /// <param name="packages"></param>
        /// <param name="medicalHistories"></param>
        /// <param name="organizationInfo"></param>
        /// <param name="terminalInfo"></param>
        public WorkOrderMessage(
            string id,
            DateTime appointTime,
            int number,
            string sourceId,
            string sourceName,
            string doctorId,
            string medicalRecord,
            WorkOrderSource source,
            WorkOrderState state,
            WorkOrderPatientMessage patient,
            IEnumerable<WorkOrderDiagPkgMessage> packages,
            IEnumerable<WorkOrderPatientMedicalHistoryMessage> medicalHistories,
            OrganBaseInfoMessage organizationInfo,
            TerminalBaseInfoMessage terminalInfo
        ) : base(WorkOrderTags.WorkOrder)
        {
            // The scalar arguments are kept as properties exactly as given; the nested messages
            // and lists are assigned further down, next to the lines that write them.
            Id = id;
            AppointmentTime = appointTime;
            Number = number;
            SourceId = sourceId;
            SourceName = sourceName;
            DoctorId = doctorId;
            MedicalRecord = medicalRecord;
            Source = source;
            State = state;
            Patient = patient;
            // Each scalar gets its own tag. Any tag renamed here must also change in the message
            // constructor below, which reads the same tags.
            AddMessage(WorkOrderTags.WorkOrderId, new StringElement(id));
            AddMessage(WorkOrderTags.AppointmentTime, new DateTimeElement(appointTime));
            AddMessage(WorkOrderTags.WorkOrderNumber, new IntegerElement(number));
            AddMessage(WorkOrderTags.SourceId, new StringElement(sourceId));
            AddMessage(WorkOrderTags.SourceName, new StringElement(sourceName));
            AddMessage(WorkOrderTags.DiagnosisDoctorId, new StringElement(doctorId));

            // The medical record text uses the PatientMedicalHistory tag, which
            // WorkOrderPatientMedicalHistoryMessage also uses for its text. They don't collide
            // because they are written into different messages.
            AddMessage(WorkOrderTags.PatientMedicalHistory, new StringElement(medicalRecord));
            // Both enums are written as their underlying integers and cast back when read, with no
            // range check.
            AddMessage(WorkOrderTags.WorkOrderSource, new IntegerElement((int)source));
            AddMessage(WorkOrderTags.WorkOrderState, new IntegerElement((int)state));
            // The patient is added as a nested message. The reading side finds it with
            // GetMessage(WorkOrderTags.WorkOrderPatient), which is the tag WorkOrderPatientMessage
            // gives itself.
            AddMessage(patient);

            Organization = organizationInfo;
            // When read back, this nested message is looked up under CommonTags.OrganizationInfo.
            AddMessage(organizationInfo);

            Terminal = terminalInfo;
            // When read back, this nested message is looked up under CommonTags.TerminalInfo.
            AddMessage(terminalInfo);

            var packageList = new ListElement();
            // packages must not be null, because foreach over a null sequence throws
            // NullReferenceException. medicalHistories below does accept null.
            foreach (var package in packages)
            {
                packageList.AddMessage(package);
            }

            // The property is rebuilt from packageList.Value through
            // WorkOrderDiagPkgMessage.Convert, the same path the message constructor uses, so both
            // constructors fill it the same way. new List evaluates the query at once, which makes
            // the property a snapshot.
            DiagnosisPackages = new List<WorkOrderDiagPkgMessage>(
                from message in packageList.Value
                select WorkOrderDiagPkgMessage.Convert(message));

            // The list element is attached after the property is built; this order has no effect
            // on the property.
            AddMessage(WorkOrderTags.DiagnosisPackages, packageList);

            // A null argument becomes an empty list, so the MedicalRecords tag is still written
            // and the reading side always finds it. ToList copies the entries, so later changes to
            // the caller's collection leave the property unchanged.
            MedicalHistories = medicalHistories?.ToList() ?? new List<WorkOrderPatientMedicalHistoryMessage>();
            var histories = new ListElement();
            foreach (var history in MedicalHistories)
            {
                histories.AddMessage(history);
            }

            AddMessage(WorkOrderTags.MedicalRecords, histories);
        }

        /// <inheritdoc />
        public WorkOrderMessage(Message message) : base(message)
        {
            // All scalar tags are read without HasTag checks, so a received work order must carry
            // every one of them.
            Id = GetElement<StringElement>(WorkOrderTags.WorkOrderId).Value;
            AppointmentTime = GetElement<DateTimeElement>(WorkOrderTags.AppointmentTime).Value;
            Number = GetElement<IntegerElement>(WorkOrderTags.WorkOrderNumber).Value;
            SourceId = GetElement<StringElement>(WorkOrderTags.SourceId).Value;
            SourceName = GetElement<StringElement>(WorkOrderTags.SourceName).Value;
            DoctorId = GetElement<StringElement>(WorkOrderTags.DiagnosisDoctorId).Value;
            MedicalRecord = GetElement<StringElement>(WorkOrderTags.PatientMedicalHistory).Value;
            Source = (WorkOrderSource)GetElement<IntegerElement>(WorkOrderTags.WorkOrderSource).Value;
            State = (WorkOrderState)GetElement<IntegerElement>(WorkOrderTags.WorkOrderState).Value;
            Patient = WorkOrderPatientMessage.Convert(GetMessage(WorkOrderTags.WorkOrderPatient));
            // Each list entry goes through the child type's Convert. Both lists are materialized
            // at once instead of being evaluated lazily on each read.
            DiagnosisPackages = new List<WorkOrderDiagPkgMessage>(
                from item in GetElement<ListElement>(WorkOrderTags.DiagnosisPackages).Value
                select WorkOrderDiagPkgMessage.Convert(item));

            MedicalHistories = new List<WorkOrderPatientMedicalHistoryMessage>(
                from item in GetElement<ListElement>(WorkOrderTags.MedicalRecords).Value
                select WorkOrderPatientMedicalHistoryMessage.Convert(item));
            // Terminal and Organization come from CommonTags, not WorkOrderTags, so the nested
            // messages must be found under those tags.
            Terminal = TerminalBaseInfoMessage.Convert(GetMessage(CommonTags.TerminalInfo));
            Organization = OrganBaseInfoMessage.Convert(GetMessage(CommonTags.OrganizationInfo));
        }

        /// <summary>
        /// 将 <see cref="Message"/> 转换为 <see cref="WorkOrderMessage"/>
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        public static new WorkOrderMessage Convert(Message message)
        {
            // Any tag other than WorkOrder yields null.
            return message.Tag == WorkOrderTags.WorkOrder ? new WorkOrderMessage(message) : null;
        }
    }
}
