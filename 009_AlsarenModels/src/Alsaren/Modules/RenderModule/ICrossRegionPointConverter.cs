using System.Collections.Generic;
using Alsaren.DataTypes;
using Alsaren.Models.Base.VisualAreas;

namespace Alsaren.Modules.RenderModule
{
    /// <summary>
    /// 图片的不同逻辑坐标系统坐标转换器
    /// </summary>
    public interface ICrossRegionPointConverter
    {
        /// <summary>
        /// 当源区域坐标系和屏幕坐标系相同的时候，将其转换为屏幕坐标系中的坐标（旋转后）
        /// </summary>
        /// <param name="sourceArea">源坐标的坐标系所属的区域</param>
        /// <param name="logicalPoint">源坐标</param>
        /// <returns>屏幕坐标系坐标</returns>
        DPoint ToScreen(IVisualArea sourceArea, DPoint logicalPoint);

        /// <summary>
        /// 将源坐标和源区域坐标系和目标坐标系转换为：源坐标在目标坐标下的坐标
        /// </summary>
        /// <param name="point">源坐标附带源区域坐标系信息</param>
        /// <param name="targetArea">目标坐标系区域</param>
        /// <returns>目标坐标系内的坐标</returns>
        PointInfo ToArea(PointInfo point, IVisualArea targetArea);

        /// <summary>
        /// 将源坐标集、源区域坐标系和目标坐标系转换为：源坐标集在目标坐标系下的坐标集
        /// </summary>
        /// <param name="sourceArea">源坐标集所属的区域</param>
        /// <param name="logicalPoints">源坐标集</param>
        /// <param name="targetArea">目标坐标系区域</param>
        /// <returns>目标坐标系内的坐标集</returns>
        IEnumerable<DPoint> ToArea(IVisualArea sourceArea, IEnumerable<DPoint> logicalPoints, IVisualArea targetArea);
    }
}
