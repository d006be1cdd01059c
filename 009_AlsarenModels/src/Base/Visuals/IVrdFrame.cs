using Alsaren.Enums;

namespace Alsaren.Models.Base.Visuals
{
    /// <summary>
    /// Cine帧接口.
    /// </summary>
    public interface IVrdFrame
    {
        /// <summary>
        /// 设置帧类型.
        /// </summary>
        /// <param name="frameType">类型.</param>
        void SetFrameType(FrameType frameType);
    }
}
