/*
 * Response carrying one page of a patient's medical history records and the total number of
 * records. The sending constructor writes the count as an integer field and puts each record
 * message into a ListElement under MedicalRecords. The receiving constructor reads both fields
 * back and converts each list entry. Convert returns null unless the tag is
 * GetPatientMedicalRecordsSuccess.
 */
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.WorkOrder
{
    /// <summary>
    /// 加载病历记录响应消息
    /// </summary>
    internal class LoadMedicalHistoryRecordsSuccess : DictionaryMessage
    {
        /// <summary>
        /// 病历记录总数
        /// </summary>
        public int TotalCount { get; }

        /// <summary>
        /// 获取病历记录列表
        /// </summary>
        public IReadOnlyList<WorkOrderPatientMedicalHistoryMessage> MedicalRecords { get; }

        /// <summary>
        /// 初始化加载病历记录响应消息
        /// </summary>
        /// <param name="totalCount">病历记录总数</param>
        /// <param name="medicalHistoryRecords">病历记录列表</param>
        public LoadMedicalHistoryRecordsSuccess(int totalCount, IEnumerable<WorkOrderPatientMedicalHistoryMessage> medicalHistoryRecords)
            : base(WorkOrderTags.GetPatientMedicalRecordsSuccess)
        {
            // TotalCount is written independently of the list, so it can exceed the number of
            // records on this page. For example, a total of 120 can arrive with a page of 50.
            TotalCount = totalCount;
            AddMessage(WorkOrderTags.TotalCount, new IntegerElement(totalCount));

            var listElement = new ListElement();
            foreach (var element in medicalHistoryRecords)
            {
                listElement.AddMessage(element);
            }
            // The exposed list is converted back from the list element's entries, which is the
            // same conversion the receiving constructor applies.
            MedicalRecords = new List<WorkOrderPatientMedicalHistoryMessage>(listElement.Value.Select(WorkOrderPatientMedicalHistoryMessage.Convert).ToList());
            AddMessage(WorkOrderTags.MedicalRecords, listElement);
        }

        /// <summary>
        /// 初始化加载病历记录响应消息
        /// </summary>
        public LoadMedicalHistoryRecordsSuccess(Message message)
            : base(message)
        {
            TotalCount = GetElement<IntegerElement>(WorkOrderTags.TotalCount).Value;
            // Both fields are read without HasTag checks. The sending constructor always writes
            // them, including an empty list when there are zero records.
            MedicalRecords = new List<WorkOrderPatientMedicalHistoryMessage>(GetElement<ListElement>(WorkOrderTags.MedicalRecords).Value.Select(WorkOrderPatientMedicalHistoryMessage.Convert).ToList());
        }

        /// <summary>
        ///     转换消息类型
        /// </summary>
        /// <param name="message">原始消息</param>
        /// <returns>如果原始消息类型为 <see cref="WorkOrderTags.GetPatientMedicalRecordsSuccess" /> ,得到结果为 <see cref="LoadMedicalHistoryRecordsSuccess" />。否则返回 null。</returns>
        public new static LoadMedicalHistoryRecordsSuccess Convert(Message message)
        {
            return message.Tag == WorkOrderTags.GetPatientMedicalRecordsSuccess ? new LoadMedicalHistoryRecordsSuccess(message) : null;
        }
    }
}
