/*
 * Response listing the diagnosis packages returned for a terminal-id request, with no total count
 * or paging fields. The sending constructor wraps each package message in a ListElement stored
 * under the DiagnosisPackages tag. The receiving constructor reads that list back and converts
 * each entry. Convert takes that path only when the message carries the matching success tag.
 */
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.WorkOrder
{
    /// <summary>
    /// 加载诊断套餐响应消息
    /// </summary>
    internal class LoadDiagnosisPackagesWithTerminalIdSuccess : DictionaryMessage
    {
        /// <summary>
        /// 获取套餐列表
        /// </summary>
        public IReadOnlyList<DiagosisPackageInfoMessage> DiagnosisPackages { get; }

        /// <summary>
        /// 初始化加载诊断套餐响应消息
        /// </summary>
        /// <param name="diagnosisPackages">诊断套餐</param>
        public LoadDiagnosisPackagesWithTerminalIdSuccess(IEnumerable<DiagosisPackageInfoMessage> diagnosisPackages)
            : base(WorkOrderTags.LoadDiagnosisPackagesWithTerminalIdSuccess)
        {
            // Entries keep their input order. Zero packages still produce an empty list field,
            // which the receiving constructor expects to find because it reads the field without a
            // HasTag check.
            var listElement = new ListElement();
            foreach (var element in diagnosisPackages)
            {
                listElement.AddMessage(element);
            }

            // As in the paged variant, the exposed list is rebuilt from the list element's entries
            // rather than taken from the argument.
            DiagnosisPackages = new List<DiagosisPackageInfoMessage>(listElement.Value.Select(DiagosisPackageInfoMessage.Convert).ToList());
            AddMessage(WorkOrderTags.DiagnosisPackages, listElement);
        }

        /// <summary>
        /// 初始化加载诊断套餐响应消息
        /// </summary>
        public LoadDiagnosisPackagesWithTerminalIdSuccess(Message message)
            : base(message)
        {
            DiagnosisPackages = new List<DiagosisPackageInfoMessage>(GetElement<ListElement>(WorkOrderTags.DiagnosisPackages).Value.Select(DiagosisPackageInfoMessage.Convert).ToList());
        }

        /// <summary>
        ///     转换消息类型
        /// </summary>
        /// <param name="message">原始消息</param>
        /// <returns>如果原始消息类型为 <see cref="WorkOrderTags.LoadDiagnosisPackagesWithTerminalIdSuccess" /> ,得到结果为 <see cref="LoadDiagnosisPackagesWithTerminalIdSuccess" />。否则返回 null。</returns>
        public new static LoadDiagnosisPackagesWithTerminalIdSuccess Convert(Message message)
        {
            return message.Tag == WorkOrderTags.LoadDiagnosisPackagesWithTerminalIdSuccess ? new LoadDiagnosisPackagesWithTerminalIdSuccess(message) : null;
        }
    }
}
