using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.WorkOrder
{
    /// <summary>
    /// 加载工单请求消息
    /// </summary>
    internal class LoadWorkOrdersRequest : PagedCollectionRequest
    {
        /// <summary>
        /// 工单筛选器
        /// </summary>
        public WorkOrderFilterMessage Filter { get; }

        /// <summary>
        /// Sent as a bool element on every request, false by default.
        /// </summary>
        public bool LoadAll { get; }

        /// <summary>
        /// 初始化加载工单请求消息
        /// </summary>
        /// <param name="filter">工单筛选器</param>
        /// <param name="pageIndex">页号</param>
        /// <param name="pageSize">单页记录数</param>
        /// <param name="keyword">关键字</param>
        public LoadWorkOrdersRequest(WorkOrderFilterMessage filter, int pageIndex = 0, int pageSize = 50, string keyword = "", bool loadAll =false)
            : base(WorkOrderTags.LoadWorkOrders, pageIndex, pageSize, keyword)
        {
            // The filter is added as a nested message under its own tag, which the reader looks up
            // as WorkOrderFilter.
            Filter = filter;
            AddMessage(filter);

            LoadAll = loadAll;
            AddMessage(WorkOrderTags.LoadAll, new BoolElement(loadAll));
        }

        /// <summary>
        /// 初始化加载工单请求消息
        /// </summary>
        /// <param name="message">原始消息</param>
        public LoadWorkOrdersRequest(Message message)
            : base(message)
        {
            // The filter is read back by its own tag through the filter message's Convert.
            Filter = WorkOrderFilterMessage.Convert(GetMessage(WorkOrderTags.WorkOrderFilter));
            LoadAll = GetElement<BoolElement>(WorkOrderTags.LoadAll).Value; 
        }

        /// <summary>
        ///     转换消息类型
        /// </summary>
        /// <param name="message">原始消息</param>
        /// <returns>如果原始消息类型为 <see cref="WorkOrderTags.LoadWorkOrders" /> ,得到结果为 <see cref="LoadWorkOrdersRequest" />。否则返回 null。</returns>
        public new static LoadWorkOrdersRequest Convert(Message message)
        {
            // Returns null unless the tag is LoadWorkOrders.
            return message.Tag == WorkOrderTags.LoadWorkOrders ? new LoadWorkOrdersRequest(message) : null;
        }
    }
}
