/*
 * Response carrying one page of work orders, the total count across all pages, and an optional
 * last-update time. The sending constructor writes the count and a ListElement of work order
 * messages. It writes a DateTime field only when a time is supplied. The receiving constructor
 * reads the count and the list unconditionally and reads the time only if its tag is present.
 * Convert builds the object only for the LoadWorkOrdersSuccess tag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.WorkOrder
{
    /// <summary>
    /// 加载工单响应消息
    /// </summary>
    internal class LoadWorkOrdersSuccess : DictionaryMessage
    {
        /// <summary>
        /// 工单总数
        /// </summary>
        public int TotalCount { get; }

        /// <summary>
        /// 获取工单列表
        /// </summary>
        public IReadOnlyList<WorkOrderMessage> WorkOrders { get; }

        /// <summary>
        /// 获取检查记录的最后更新时间
        /// </summary>
        public DateTime LastUpdateDateTime { get; }

        /// <summary>
        /// 初始化加载工单响应消息
        /// </summary>
        /// <param name="totalCount">记录总数</param>
        /// <param name="workOrders">工单列表</param>
        /// <param name="lastUpdateDateTime">最后更新时间</param>
        public LoadWorkOrdersSuccess(int totalCount, IEnumerable<WorkOrderMessage> workOrders, DateTime? lastUpdateDateTime)
            : base(WorkOrderTags.LoadWorkOrdersSuccess)
        {
            TotalCount = totalCount;
            AddMessage(WorkOrderTags.TotalCount, new IntegerElement(totalCount));

            var listElement = new ListElement();
            foreach (var element in workOrders)
            {
                listElement.AddMessage(element);
            }
            // The exposed list is rebuilt by converting the list element's entries, which matches
            // what the receiving constructor produces.
            WorkOrders = new List<WorkOrderMessage>(listElement.Value.Select(WorkOrderMessage.Convert).ToList());
            AddMessage(WorkOrderTags.WorkOrders, listElement);

            // With a null time, no field is written and LastUpdateDateTime keeps
            // default(DateTime), that is DateTime.MinValue. The receiving side then leaves it at
            // that default as well, because HasTag is false.
            if (lastUpdateDateTime != null)
            {
                LastUpdateDateTime = lastUpdateDateTime.Value;
                AddMessage(WorkOrderTags.LastUpdateDateTime, new DateTimeElement(lastUpdateDateTime.Value));
            }
        }

        /// <summary>
        /// 初始化加载工单响应消息
        /// </summary>
        public LoadWorkOrdersSuccess(Message message)
            : base(message)
        {
            TotalCount = GetElement<IntegerElement>(WorkOrderTags.TotalCount).Value;
            WorkOrders = new List<WorkOrderMessage>(GetElement<ListElement>(WorkOrderTags.WorkOrders).Value.Select(WorkOrderMessage.Convert).ToList());
            // A missing time field is not treated as an error. After decoding, an absent time and
            // DateTime.MinValue look the same.
            if (HasTag(WorkOrderTags.LastUpdateDateTime))
            {
                LastUpdateDateTime = GetElement<DateTimeElement>(WorkOrderTags.LastUpdateDateTime).Value;
            }
        }

        /// <summary>
        ///     转换消息类型
        /// </summary>
        /// <param name="message">原始消息</param>
        /// <returns>如果原始消息类型为 <see cref="WorkOrderTags.LoadWorkOrdersSuccess" /> ,得到结果为 <see cref="LoadWorkOrdersSuccess" />。否则返回 null。</returns>
        public new static LoadWorkOrdersSuccess Convert(Message message)
        {
            return message.Tag == WorkOrderTags.LoadWorkOrdersSuccess ? new LoadWorkOrdersSuccess(message) : null;
        }
    }
}
