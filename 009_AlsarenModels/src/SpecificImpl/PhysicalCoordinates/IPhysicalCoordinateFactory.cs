using Alsaren.Models.Base.VisualAreas;

namespace Alsaren.Models.SpecificImpl.PhysicalCoordinates
{
    /// <summary>
    /// 上下文数据工厂
    /// </summary>
    public interface IPhysicalCoordinateFactory
    {
        /// <summary>
        /// 获取指定类型和区域的上下文数据
        /// </summary>
        /// <param name="type">坐标类型上下文</param>
        /// <param name="area">视觉区域</param>
        /// <returns>上下文数据</returns>
        IDownloadContext GetContext(CoordinateContextType type, IVisualArea area);
    }
}
