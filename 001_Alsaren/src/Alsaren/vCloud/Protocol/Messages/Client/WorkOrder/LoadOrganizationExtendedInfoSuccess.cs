/*
 * Success response to the extended-information request, carrying the organization's maximum work
 * order number as a single integer field. One constructor builds it from the number. The other
 * reads the number back from a decoded Message, and Convert chooses that constructor only for the
 * GetOrganizationExtendedInfoSuccess tag.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.WorkOrder
{
    /// <summary>
    /// 加载组织机构扩展信息成功响应消息
    /// </summary>
    internal class LoadOrganizationExtendedInfoSuccess : DictionaryMessage
    {
        /// <summary>
        /// 机构的最大工单号
        /// </summary>
        public int MaxWorkOrderNumber { get; }

        /// <summary>
        /// 初始化加载组织机构扩展信息成功响应消息
        /// </summary>
        public LoadOrganizationExtendedInfoSuccess(int number)
            : base(WorkOrderTags.GetOrganizationExtendedInfoSuccess)
        {
            // The value is passed through unchanged with no range check, so zero or negative
            // numbers are written as given.
            MaxWorkOrderNumber = number;
            AddMessage(WorkOrderTags.MaxWorkOrderNumber, new IntegerElement(number));
        }

        /// <summary>
        /// 初始化加载组织机构扩展信息成功响应消息
        /// </summary>
        public LoadOrganizationExtendedInfoSuccess(Message message)
            : base(message)
        {
            MaxWorkOrderNumber = GetElement<IntegerElement>(WorkOrderTags.MaxWorkOrderNumber).Value;
        }

        /// <summary>
        ///     转换消息类型
        /// </summary>
        /// <param name="message">原始消息</param>
        /// <returns>如果原始消息类型为 <see cref="WorkOrderTags.GetOrganizationExtendedInfoSuccess" /> ,得到结果为 <see cref="LoadOrganizationExtendedInfoSuccess" />。否则返回 null。</returns>
        public new static LoadOrganizationExtendedInfoSuccess Convert(Message message)
        {
            return message.Tag == WorkOrderTags.GetOrganizationExtendedInfoSuccess ? new LoadOrganizationExtendedInfoSuccess(message) : null;
        }
    }
}
