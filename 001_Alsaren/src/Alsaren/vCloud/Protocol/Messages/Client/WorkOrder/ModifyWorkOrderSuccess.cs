using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.WorkOrder
{
    /// <summary>
    /// 修改工单成功响应消息
    /// </summary>
    internal class ModifyWorkOrderSuccess : DictionaryMessage
    {
        /// <summary>
        /// 工单号
        /// </summary>
        public int WorkOrderNumber { get; }

        /// <summary>
        /// 初始化修改工单成功响应消息
        /// </summary>
        /// <param name="workOrderNumbe">工单号</param>
        public ModifyWorkOrderSuccess(int workOrderNumbe)
            : base(WorkOrderTags.UpdateWorkOrderSuccess)
        {
            // The success response carries only the work order number.
            WorkOrderNumber = workOrderNumbe;
            AddMessage(WorkOrderTags.WorkOrderNumber, new IntegerElement(workOrderNumbe));
        }

        /// <summary>
        /// 初始化修改工单成功响应消息
        /// </summary>
        public ModifyWorkOrderSuccess(Message message)
            : base(message)
        {
            // The number is read as a required field.
            WorkOrderNumber = GetElement<IntegerElement>(WorkOrderTags.WorkOrderNumber).Value;
        }

        /// <summary>
        ///     转换消息类型
        /// </summary>
        /// <param name="message">原始消息</param>
        /// <returns>如果原始消息类型为 <see cref="WorkOrderTags.UpdateWorkOrderSuccess" /> ,得到结果为 <see cref="ModifyWorkOrderSuccess" />。否则返回 null。</returns>
        public new static ModifyWorkOrderSuccess Convert(Message message)
        {
            // Returns null unless the tag is UpdateWorkOrderSuccess.
            return message.Tag == WorkOrderTags.UpdateWorkOrderSuccess ? new ModifyWorkOrderSuccess(message) : null;
        }
    }
}
