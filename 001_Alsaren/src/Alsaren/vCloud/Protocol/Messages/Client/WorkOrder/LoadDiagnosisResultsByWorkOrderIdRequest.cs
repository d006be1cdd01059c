/*
 * Request for the diagnosis results of one work order on behalf of the current user. The sending
 * constructor writes the work order id and the user id as string fields. The receiving constructor
 * reads both back unconditionally, and Convert builds the object only for the
 * LoadDiagnosisResultsByWorkOrderId tag.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.WorkOrder
{
    /// <summary>
    /// 根据工单加载诊断结果请求消息
    /// </summary>
    internal class LoadDiagnosisResultsByWorkOrderIdRequest : DictionaryMessage
    {
        /// <summary>
        /// 工单Id
        /// </summary>
        public string WorkOrderId { get; }

        /// <summary>
        /// 当前登录登录用户Id
        /// </summary>
        public string CurrentUserId { get; }

        /// <summary>
        /// 初始化根据工单加载诊断结果请求消息
        /// </summary>
        /// <param name="workOrderId">工单Id</param>
        /// <param name="currentUserId">当前登录登录用户Id</param>
        public LoadDiagnosisResultsByWorkOrderIdRequest(string workOrderId, string currentUserId)
            : base(WorkOrderTags.LoadDiagnosisResultsByWorkOrderId)
        {
            // Nothing here is optional and no empty-value check is made, so both fields are
            // written every time.
            WorkOrderId = workOrderId;
            AddMessage(WorkOrderTags.WorkOrderId, new StringElement(workOrderId));

            CurrentUserId = currentUserId;
            AddMessage(WorkOrderTags.UserId, new StringElement(currentUserId));
        }

        /// <summary>
        /// 初始化根据工单加载诊断结果请求消息
        /// </summary>
        public LoadDiagnosisResultsByWorkOrderIdRequest(Message message)
            : base(message)
        {
            // The user id sits under the generic UserId tag rather than a tag named after the
            // property, so both constructors must use that tag.
            WorkOrderId = GetElement<StringElement>(WorkOrderTags.WorkOrderId).Value;
            CurrentUserId = GetElement<StringElement>(WorkOrderTags.UserId).Value;
        }

        /// <summary>
        ///     转换消息类型
        /// </summary>
        /// <param name="message">原始消息</param>
        /// <returns>如果原始消息类型为 <see cref="WorkOrderTags.LoadDiagnosisResultsByWorkOrderId" /> ,得到结果为 <see cref="LoadDiagnosisResultsByWorkOrderIdRequest" />。否则返回 null。</returns>
        public new static LoadDiagnosisResultsByWorkOrderIdRequest Convert(Message message)
        {
            return message.Tag == WorkOrderTags.LoadDiagnosisResultsByWorkOrderId ? new LoadDiagnosisResultsByWorkOrderIdRequest(message) : null;
        }
    }
}
