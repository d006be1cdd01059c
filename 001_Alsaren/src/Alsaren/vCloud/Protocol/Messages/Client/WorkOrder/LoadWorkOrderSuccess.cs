using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.WorkOrder
{
    /// <summary>
    /// 加载工单响应消息
    /// </summary>
    internal class LoadWorkOrderSuccess : DictionaryMessage
    {
        /// <summary>
        /// 工单
        /// </summary>
        public WorkOrderMessage WorkOrder { get; }

        /// <summary>
        /// 初始化加载工单响应消息
        /// </summary>
        /// <param name="workOrderMessage">工单</param>
        public LoadWorkOrderSuccess(WorkOrderMessage workOrderMessage)
            : base(WorkOrderTags.LoadWorkOrderSuccess)
        {
            // The work order is added as a nested message, and the reader looks it up by the
            // WorkOrder tag.
            WorkOrder = workOrderMessage;
            AddMessage(workOrderMessage);
        }

        /// <summary>
        /// 初始化加载工单响应消息
        /// </summary>
        public LoadWorkOrderSuccess(Message message)
            : base(message)
        {
            // A nested message whose tag does not match would make Convert return null.
            WorkOrder = WorkOrderMessage.Convert(GetMessage(WorkOrderTags.WorkOrder));
        }

        /// <summary>
        ///     转换消息类型
        /// </summary>
        /// <param name="message">原始消息</param>
        /// <returns>如果原始消息类型为 <see cref="WorkOrderTags.LoadWorkOrderSuccess" /> ,得到结果为 <see cref="LoadWorkOrderSuccess" />。否则返回 null。</returns>
        public new static LoadWorkOrderSuccess Convert(Message message)
        {
            // Returns null unless the tag is LoadWorkOrderSuccess.
            return message.Tag == WorkOrderTags.LoadWorkOrderSuccess ? new LoadWorkOrderSuccess(message) : null;
        }
    }
}
