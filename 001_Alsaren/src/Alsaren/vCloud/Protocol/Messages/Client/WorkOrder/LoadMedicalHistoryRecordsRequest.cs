using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.WorkOrder
{
    /// <summary>
    /// 加载病历记录请求消息
    /// </summary>
    internal class LoadMedicalHistoryRecordsRequest : PagedCollectionRequest
    {
        /// <summary>
        /// 病人id
        /// </summary>
        public string PatientId { get; }

        /// <summary>
        /// 是否全部
        /// </summary>
        public bool LoadAll { get; }

        /// <summary>
        /// 初始化加载病历记录请求消息
        /// </summary>
        /// <param name="patientId">病人id</param>
        /// <param name="pageIndex">分页页码</param>
        /// <param name="pageSize">单页记录数</param>
        /// <param name="keyword">关键字字符串</param>
        /// <param name="loadAll">是否载入所有记录</param>
        public LoadMedicalHistoryRecordsRequest(string patientId, int pageIndex = 0, int pageSize = 50, string keyword = "", bool loadAll = true)
            : base(WorkOrderTags.GetPatientMedicalRecords, pageIndex, pageSize, keyword)
        {
            // The patient id is always written, unlike the organization id in the package request,
            // so the reader can require it.
            PatientId = patientId;
            AddMessage(WorkOrderTags.PatientId, new StringElement(patientId));

            // The default is true, so a caller that omits loadAll asks for all records, while
            // LoadWorkOrdersRequest defaults to false.
            LoadAll = loadAll;
            AddMessage(WorkOrderTags.LoadAll, new BoolElement(loadAll));
        }

        /// <summary>
        /// 初始化加载病历记录请求消息
        /// </summary>
        /// <param name="message">原始消息</param>
        public LoadMedicalHistoryRecordsRequest(Message message)
            : base(message)
        {
            // Both fields are read unconditionally, and the sender always writes both.
            PatientId = GetElement<StringElement>(WorkOrderTags.PatientId).Value;
            LoadAll = GetElement<BoolElement>(WorkOrderTags.LoadAll).Value;
        }

        /// <summary>
        ///     转换消息类型
        /// </summary>
        /// <param name="message">原始消息</param>
        /// <returns>如果原始消息类型为 <see cref="WorkOrderTags.GetPatientMedicalRecords" /> ,得到结果为 <see cref="LoadMedicalHistoryRecordsRequest" />。否则返回 null。</returns>
        public new static LoadMedicalHistoryRecordsRequest Convert(Message message)
        {
            // Only GetPatientMedicalRecords maps to this type, and other tags give null.
            return message.Tag == WorkOrderTags.GetPatientMedicalRecords
                ? new LoadMedicalHistoryRecordsRequest(message)
                : null;
        }
    }
}
