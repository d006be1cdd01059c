using System.Windows.Documents;

namespace vCloud.Windows.Report.SaveAs
{
    /// <summary>
    /// 报告导出格式抽象类
    /// </summary>
    public abstract class SaveAsFormat
    {
        /// <summary>
        /// 导出格式
        /// </summary>
        public FormatEnum Format { get; protected set; }

        /// <summary>
        /// 目标文件路径
        /// </summary>
        public string DestinationFilePath { get; set; }

        /// <summary>
        /// 源文件路径
        /// </summary>
        public string SourceFilePath { get; set; }

        /// <summary>
        /// Xps报告文档
        /// </summary>
        public FixedDocumentSequence XpsDocument { get; set; }

        /// <summary>
        /// 保存
        /// </summary>
        public abstract void Save();
    }
}
