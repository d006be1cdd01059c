/*
 * Response carrying one page of diagnosis packages plus the total count across all pages. The
 * sending constructor writes the count and wraps each package message in a ListElement. The
 * receiving constructor reads both fields back from a decoded Message. Convert builds the object
 * only for the GetDiagnosisPackagesSuccess tag and returns null otherwise.
 */
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.WorkOrder
{
    /// <summary>
    /// 加载诊断套餐响应消息
    /// </summary>
    internal class LoadDiagnosisPackagesSuccess : DictionaryMessage
    {
        /// <summary>
        /// 总数
        /// </summary>
        public int TotalCount { get; }

        /// <summary>
        /// 获取诊断套餐列表
        /// </summary>
        public IReadOnlyList<WorkOrderDiagPkgMessage> DiagnosisPackages { get; }

        /// <summary>
        /// 初始化加载诊断套餐响应消息
        /// </summary>
        /// <param name="totalCount">总数</param>
        /// <param name="diagnosisPackages">诊断套餐</param>
        public LoadDiagnosisPackagesSuccess(int totalCount, IEnumerable<WorkOrderDiagPkgMessage> diagnosisPackages)
            : base(WorkOrderTags.GetDiagnosisPackagesSuccess)
        {
            TotalCount = totalCount;
            AddMessage(WorkOrderTags.TotalCount, new IntegerElement(totalCount));

            // Packages are added to the list element in input order. A message built here has the
            // list field even when there are zero packages.
            var listElement = new ListElement();
            foreach (var element in diagnosisPackages)
            {
                listElement.AddMessage(element);
            }
            // The exposed list is produced by converting the entries back out of the list element,
            // which is the same path the receiving constructor uses, rather than by copying the
            // input sequence.
            DiagnosisPackages = new List<WorkOrderDiagPkgMessage>(listElement.Value.Select(WorkOrderDiagPkgMessage.Convert).ToList());
            AddMessage(WorkOrderTags.DiagnosisPackages, listElement);
        }

        /// <summary>
        /// 初始化加载诊断套餐响应消息
        /// </summary>
        public LoadDiagnosisPackagesSuccess(Message message)
            : base(message)
        {
            // Both fields are read without a HasTag check, because the sending constructor always
            // writes them.
            TotalCount = GetElement<IntegerElement>(WorkOrderTags.TotalCount).Value;
            DiagnosisPackages = new List<WorkOrderDiagPkgMessage>(GetElement<ListElement>(WorkOrderTags.DiagnosisPackages).Value.Select(WorkOrderDiagPkgMessage.Convert).ToList());
        }

        /// <summary>
        ///     转换消息类型
        /// </summary>
        /// <param name="message">原始消息</param>
        /// <returns>如果原始消息类型为 <see cref="WorkOrderTags.GetDiagnosisPackagesSuccess" /> ,得到结果为 <see cref="LoadDiagnosisPackagesSuccess" />。否则返回 null。</returns>
        public new static LoadDiagnosisPackagesSuccess Convert(Message message)
        {
            return message.Tag == WorkOrderTags.GetDiagnosisPackagesSuccess ? new LoadDiagnosisPackagesSuccess(message) : null;
        }
    }
}
