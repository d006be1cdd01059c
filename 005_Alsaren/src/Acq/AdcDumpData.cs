/*
 * Immutable description of an ADC dump request: the folder, dump type and frame count are fixed at
 * construction, and only DumpMode stays settable afterwards. The arguments are stored as given,
 * without checks.
 */
namespace Alsaren.Acq
{
    public class AdcDumpData
    {
        public AdcDumpData(string folder, AdcDumpType dumpType, int frameCount)
        {
            this.Folder = folder;
            this.DumpType = dumpType;
            this.FrameCount = frameCount;
        }

        /// <summary>
        /// 保存文件目录，在文件系统中创建的目录
        /// </summary>
        public string Folder { get; }

        /// <summary>
        /// 保存数据列表
        /// </summary>
        public AdcDumpType DumpType { get; }

        /// <summary>
        /// 保存数据帧数
        /// </summary>
        public int FrameCount { get; }

        /// <summary>
        /// DumpMode
        /// </summary>
        public AdcDumpMode DumpMode { get; set; }
    }
}
