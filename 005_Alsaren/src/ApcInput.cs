using Alsaren.Enums;

namespace Alsaren
{
    public class ApcInput
    {
        /// <summary>
        /// 1-sector,
        /// 2-sectorST,
        /// 3-linearST,
        /// 21-sector1LSI,
        /// 22-sectorST1LSI,
        /// 23-linearST1LSI
        /// </summary>
        public BaseScanTypeEnum ScanType { get; set; }

        /// <summary>
        ///  PiPe每半周期信号个数
        /// </summary>
        public float TxNumOfHalfCycles { get; set; }

        /// <summary>
        /// Hz，激励速率
        /// </summary>
        public float FiringsPerSec { get; set; }

        /// <summary>
        /// PRF
        /// </summary>
        public uint NoOfBeams { get; set; }

        /// <summary>
        /// z发射频率。主要用于线阵聚焦延时计算中，使用 c = lamda*frequencyPulse
        /// </summary>
        public float FrequencyPulse { get; set; }
    }
}
