using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.WorkOrder
{
    /// <summary>
    /// 加载工单请求消息
    /// </summary>
    internal class LoadWorkOrderRequest : DictionaryMessage
    {
        /// <summary>
        /// 获取工单id
        /// </summary>
        public string WorkOrderId { get; }

        /// <summary>
        /// 初始化加载工单请求消息
        /// </summary>
        /// <param name="workOrderId">工单id</param>
        public LoadWorkOrderRequest(string workOrderId)
            : base(WorkOrderTags.LoadWorkOrder)
        {
            // A single work order is requested by id, and the id is not checked before sending.
            WorkOrderId = workOrderId;
            AddMessage(WorkOrderTags.WorkOrderId, new StringElement(workOrderId));
        }

        /// <summary>
        /// 初始化加载工单请求消息
        /// </summary>
        /// <param name="message">原始消息</param>
        public LoadWorkOrderRequest(Message message)
            : base(message)
        {
            // The id is read as a required field.
            WorkOrderId = GetElement<StringElement>(WorkOrderTags.WorkOrderId).Value;
        }

        /// <summary>
        ///     转换消息类型
        /// </summary>
        /// <param name="message">原始消息</param>
        /// <returns>如果原始消息类型为 <see cref="WorkOrderTags.LoadWorkOrder" /> ,得到结果为 <see cref="LoadWorkOrderRequest" />。否则返回 null。</returns>
        public new static LoadWorkOrderRequest Convert(Message message)
        {
            // Returns null for any tag other than LoadWorkOrder.
            return message.Tag == WorkOrderTags.LoadWorkOrder ? new LoadWorkOrderRequest(message) : null;
        }
    }
}
