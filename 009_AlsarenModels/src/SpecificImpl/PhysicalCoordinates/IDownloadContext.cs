using Alsaren.DataManager.CoordinatesTransformation;
using Alsaren.DataManager.Data;
using Alsaren.DataManager.Render;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Modes;
using Alsaren.Models.Base.Visuals;

namespace Alsaren.Models.SpecificImpl.PhysicalCoordinates
{
    /// <summary>
    /// 上下文数据
    /// </summary>
    public interface IDownloadContext
    {
        /// <summary>
        /// 获取模式.必须
        /// </summary>
        /// <value>模式.</value>
        IMode Mode { get; }

        /// <summary>
        /// 获取渲染缓存.必须
        /// </summary>
        /// <value>渲染缓存.</value>
        IRenderCache Rendering { get; }

        /// <summary>
        /// 获取视图.必须
        /// </summary>
        /// <value>视图.</value>
        IVisual Visual { get; }

        /// <summary>
        /// 获取时间结构.必须
        /// </summary>
        /// <value>时间结构.</value>
        TimeStamp Time { get; }

        /// <summary>
        /// 得到坐标. 可选
        /// </summary>
        /// <value>坐标.</value>
        IDmCoordinate Coordinate { get; }
    }
}
