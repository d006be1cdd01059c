/*
 * Request for an organization's extended information, identified by organization id. The sending
 * constructor stores the id and writes it as a string field. The receiving constructor reads that
 * field back, and Convert does so only when the tag is GetOrganizationExtendedInfo, returning null
 * otherwise.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.WorkOrder
{
    /// <summary>
    /// 加载组织机构扩展信息请求消息
    /// </summary>
    internal class LoadOrganizationExtendedInfoRequest : DictionaryMessage
    {
        /// <summary>
        /// 机构Id
        /// </summary>
        public string OrganizationId { get; }

        /// <summary>
        /// 初始化加载组织机构扩展信息请求消息
        /// </summary>
        /// <param name="organizationId">组织Id</param>
        public LoadOrganizationExtendedInfoRequest(string organizationId)
            : base(WorkOrderTags.GetOrganizationExtendedInfo)
        {
            // Unlike the diagnosis-package request, a null or empty id is not skipped here, so the
            // field is always written.
            OrganizationId = organizationId;
            AddMessage(WorkOrderTags.OrganizationId, new StringElement(organizationId));
        }

        /// <summary>
        /// 初始化加载组织机构扩展信息请求消息
        /// </summary>
        public LoadOrganizationExtendedInfoRequest(Message message)
            : base(message)
        {
            // The id is read without a HasTag check, since the sending side always writes it.
            OrganizationId = GetElement<StringElement>(WorkOrderTags.OrganizationId).Value;
        }

        /// <summary>
        ///     转换消息类型
        /// </summary>
        /// <param name="message">原始消息</param>
        /// <returns>如果原始消息类型为 <see cref="WorkOrderTags.GetOrganizationExtendedInfo" /> ,得到结果为 <see cref="LoadOrganizationExtendedInfoRequest" />。否则返回 null。</returns>
        public new static LoadOrganizationExtendedInfoRequest Convert(Message message)
        {
            return message.Tag == WorkOrderTags.GetOrganizationExtendedInfo ? new LoadOrganizationExtendedInfoRequest(message) : null;
        }
    }
}
