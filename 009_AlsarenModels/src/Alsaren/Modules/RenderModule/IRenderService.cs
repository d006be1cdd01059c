using System;
using Alsaren.DataTypes;
using Alsaren.Models.Base.VisualAreas;
using Alsaren.Infrastructure.DataTypes;
using Alsaren.Models.Base.Parameters;
using Alsaren.Modules.RenderModule.CustomEventArgs;

namespace Alsaren.Modules.RenderModule
{
    /// <summary>
    /// 渲染服务接口
    /// </summary>
    public interface IRenderService
    {
        /// <summary>
        /// 辅助线层
        /// </summary>
        AuxiliaryLineLayer AuxiliaryLineLayer { get; }

        /// <summary>
        /// 用于生成ADORNER的工厂
        /// </summary>
        IAdornerFactory AdornerFactory { get; }

        /// <summary>
        /// 图元被选中事件
        /// </summary>
        event EventHandler<VisualSelectedEventArgs> VisualSelected;

        /// <summary>
        /// 点的位置更改的情况下,这个方法不会检查区域点集合的点是否已经在或不
        /// </summary>
        event EventHandler<VisualAreaEventArgs> PositionChanged;

        /// <summary>
        /// 释放回放图像adorner开始回放的结束事件。
        /// </summary>
        event EventHandler ReplayedAdornersCleared;

        /// <summary>
        /// 设置坐标
        /// </summary>
        /// <param name="pointInfo">具体的镜头信息</param>
        void SetPosition(PointInfo pointInfo);

        /// <summary>
        /// 释放回放图像的adorners。例如： 从一个检查菜单栏并且开始检查。 只适用于回放图像.
        /// </summary>
        /// <param name="clearClipImageId">确定是否清除回放图像的简要信息。如果Cine空闲超时，卡夹图像不需要清除该数据。</param>
        void ClearReplayedAdorners(bool clearClipImageId = true);

        /// <summary>
        /// Clears the replayed adorners of one visual only.
        /// </summary>
        void ClearReplayedAdornersOnVisual(Alsaren.Models.Base.Visuals.IVisual visual, bool clearClipImageId = true);

        /// <summary>
        /// 创建在跨域区域更改时的操作事务。
        /// </summary>
        /// <returns>可释放的事务实现</returns>
        /// <remarks>在Farm中进行跨域数据操作，为其它服务提供功能，切割是否应用一定的应用规则.</remarks>
        IDisposable CreateCrossRegionOperationTransaction();

        /// <summary>
        /// Written for the build: where a logical point of an area lies on the screen (the measure
        /// items move the cursor there, the body pattern service tests it against its mark).
        /// </summary>
        DPoint ConvertToScreenPosition(IVisualArea visualArea, DPoint logicalPoint);

        /// <summary>
        /// The view showing an area hands in how its logical points land on the screen (null: the
        /// area is no longer shown); ConvertToScreenPosition then uses it.
        /// </summary>
        void RegisteToScreenPointConverter(IVisualArea visualArea, Func<System.Windows.Point, System.Windows.Point> converter);
    }
}
