/*
 * Request message for a page of diagnosis packages, optionally narrowed to one organization. The
 * sending constructor passes the tag, page index, page size and keyword to PagedCollectionRequest
 * and appends the organization id field only when one is given. The receiving constructor rebuilds
 * the object from a decoded Message, and Convert takes that path only when the tag matches.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.WorkOrder
{
    /// <summary>
    /// 加载诊断套餐销请求消息
    /// </summary>
    internal class LoadDiagnosisPackagesRequest : PagedCollectionRequest
    {
        /// <summary>
        /// 机构Id
        /// </summary>
        public string OrganizationId { get; }

        /// <summary>
        /// 初始化加载诊断套餐请求消息
        /// </summary>
        /// <param name="organizationId">组织Id</param>
        /// <param name="pageIndex">分页序号</param>
        /// <param name="pageSize">页大小</param>
        /// <param name="keyword">关键字</param>
        public LoadDiagnosisPackagesRequest(string organizationId, int pageIndex, int pageSize, string keyword = "")
            : base(WorkOrderTags.GetDiagnosisPackages, pageIndex, pageSize, keyword)
        {
            // A null or empty id makes the constructor return early, so no organization field is
            // written and OrganizationId stays null.
            if (string.IsNullOrEmpty(organizationId))
                return;
            OrganizationId = organizationId;
            AddMessage(WorkOrderTags.OrganizationId, new StringElement(organizationId));
        }

        /// <summary>
        /// 初始化加载诊断套餐请求消息
        /// </summary>
        public LoadDiagnosisPackagesRequest(Message message)
            : base(message)
        {
            // The id is read only when the field exists, matching the optional write on the
            // sending side.
            if (HasTag(WorkOrderTags.OrganizationId))
                OrganizationId = GetElement<StringElement>(WorkOrderTags.OrganizationId).Value;
        }

        /// <summary>
        ///     转换消息类型
        /// </summary>
        /// <param name="message">原始消息</param>
        /// <returns>如果原始消息类型为 <see cref="WorkOrderTags.GetDiagnosisPackages" /> ,得到结果为 <see cref="LoadDiagnosisPackagesRequest" />。否则返回 null。</returns>
        public new static LoadDiagnosisPackagesRequest Convert(Message message)
        {
            return message.Tag == WorkOrderTags.GetDiagnosisPackages ? new LoadDiagnosisPackagesRequest(message) : null;
        }
    }
}
