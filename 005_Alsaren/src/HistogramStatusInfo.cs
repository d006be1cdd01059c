namespace Alsaren
{
    public class HistogramStatusInfo
    {
        /// <summary>
        /// 直方图是否作用于图像
        /// </summary>
        public bool ApplyToImage { get; set; }

        /// <summary>
        /// 直方图是否自动化
        /// </summary>
        public bool AutoScale { get; set; }
    }
}
