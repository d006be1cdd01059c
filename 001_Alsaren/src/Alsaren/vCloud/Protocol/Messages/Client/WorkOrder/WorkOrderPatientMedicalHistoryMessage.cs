/*
 * Represents one medical-history entry: a record id, a patient id, the history text and a creation
 * time. The first constructor keeps the four values and writes each under its own tag. The second
 * constructor reads all four back under the same tags. WorkOrderMessage nests these entries in its
 * MedicalRecords list and turns them back through Convert, which returns null unless the tag is
 * MedicalRecord.
 */
using System;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.WorkOrder
{
    /// <summary>
    /// 病史记录
    /// </summary>
    /// <inheritdoc />
    public class WorkOrderPatientMedicalHistoryMessage : DictionaryMessage
    {
        /// <summary>
        /// 记录Id
        /// </summary>
        public string Id { get; }

        /// <summary>
        /// 人员ID
        /// </summary>
        public string PatientId { get; }

        /// <summary>
        /// 病史记录
        /// </summary>
        public string MedicalHistory { get; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime CreateTime { get; }

        /// <summary>
        /// 创建一个新的实例
        /// </summary>
        /// <param name="id"></param>
        /// <param name="patientId"></param>
        /// <param name="medicalHistory"></param>
        /// <param name="createTime"></param>
        public WorkOrderPatientMedicalHistoryMessage(string id, string patientId, string medicalHistory, DateTime createTime)
            : base(WorkOrderTags.MedicalRecord)
        {
            Id = id;
            PatientId = patientId;
            MedicalHistory = medicalHistory;
            CreateTime = createTime;
            // The four tags written here are exactly the four the message constructor reads, so
            // adding a field means changing both.
            AddMessage(WorkOrderTags.MedicalRecordId, new StringElement(id));
            AddMessage(WorkOrderTags.PatientId, new StringElement(patientId));
            // The text uses the same tag WorkOrderMessage uses for its own record string, but each
            // lives in a separate message.
            AddMessage(WorkOrderTags.PatientMedicalHistory, new StringElement(medicalHistory));
            AddMessage(WorkOrderTags.CreateTime, new DateTimeElement(createTime));
        }

        /// <summary>
        /// 创建一个新的实例
        /// </summary>
        /// <param name="message"></param>
        public WorkOrderPatientMedicalHistoryMessage(Message message) : base(message)
        {
            // No read is guarded by HasTag, so every entry is expected to carry all four tags.
            Id = GetElement<StringElement>(WorkOrderTags.MedicalRecordId).Value;
            PatientId = GetElement<StringElement>(WorkOrderTags.PatientId).Value;
            MedicalHistory = GetElement<StringElement>(WorkOrderTags.PatientMedicalHistory).Value;
            CreateTime = GetElement<DateTimeElement>(WorkOrderTags.CreateTime).Value;
        }

        /// <summary>
        /// 将 <see cref="Message"/> 转换为 <see cref="WorkOrderPatientMedicalHistoryMessage"/>
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        public static new WorkOrderPatientMedicalHistoryMessage Convert(Message message)
        {
            // A null result here becomes a null element inside WorkOrderMessage.MedicalHistories,
            // because that list does not filter its entries.
            return message.Tag == WorkOrderTags.MedicalRecord ? new WorkOrderPatientMedicalHistoryMessage(message) : null;
        }
    }
}
