using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.WorkOrder
{
    /// <summary>
    /// 加载诊断套餐销请求消息
    /// </summary>
    internal class LoadDiagnosisPackagesWithTerminalIdRequest : DictionaryMessage
    {
        /// <summary>
        /// 终端Id
        /// </summary>
        public string TerminalId { get; }

        /// <summary>
        /// 初始化加载诊断套餐请求消息
        /// </summary>
        /// <param name="terminalId">终端Id</param>
        public LoadDiagnosisPackagesWithTerminalIdRequest(string terminalId)
            : base(WorkOrderTags.LoadDiagnosisPackagesWithTerminalId)
        {
            // A null or empty terminal id leaves TerminalId null and writes no field, so the
            // request goes out with only its tag.
            if (string.IsNullOrEmpty(terminalId))
                return;
            TerminalId = terminalId;
            AddMessage(WorkOrderTags.TerminalId, new StringElement(terminalId));
        }

        /// <summary>
        /// 初始化加载诊断套餐请求消息
        /// </summary>
        public LoadDiagnosisPackagesWithTerminalIdRequest(Message message)
            : base(message)
        {
            // As on the sending side, a message without a terminal id field leaves TerminalId
            // null.
            TerminalId = HasTag(WorkOrderTags.TerminalId) ? GetElement<StringElement>(WorkOrderTags.TerminalId).Value : null;
        }

        /// <summary>
        ///     转换消息类型
        /// </summary>
        /// <param name="message">原始消息</param>
        /// <returns>如果原始消息类型为 <see cref="WorkOrderTags.LoadDiagnosisPackagesWithTerminalId" /> ,得到结果为 <see cref="LoadDiagnosisPackagesWithTerminalIdRequest" />。否则返回 null。</returns>
        public new static LoadDiagnosisPackagesWithTerminalIdRequest Convert(Message message)
        {
            // Dispatch is by tag alone, and null means the message is of another type.
            return message.Tag == WorkOrderTags.LoadDiagnosisPackagesWithTerminalId ? new LoadDiagnosisPackagesWithTerminalIdRequest(message) : null;
        }
    }
}
