using Alsaren.DataTypes;
using System;

namespace Alsaren.Models.Img.Replay.Modes
{
    /// <summary>
    /// 应用接口
    /// </summary>
    public interface IImg
    {
        /// <summary>
        /// 区域改变事件
        /// </summary>
        event EventHandler RegionChanged;

        /// <summary>
        /// 获取或设置区域.仅限一般模式.
        /// </summary>
        DRect Region { get; set; }
    }
}
