using System;

namespace Alsaren.Models.Base
{
    /// <summary>
    /// 图像采集的区域
    /// </summary>
    [Flags]
    public enum D3D9CaptureRegion
    {
        /// <summary>
        /// Zero means no region. Test with HasFlag only against non-zero members.
        /// </summary>
        None = 0x0000,
        /// <summary>
        /// 只包括图像本身
        /// </summary>
        ScanImage = 0x0001,

        /// <summary>
        /// 框架线条
        /// </summary>
        FrameOnly = 0x0002,
        /// <summary>
        /// Both bits, 0x0003.
        /// </summary>
        All = ScanImage | FrameOnly,
    }
}
