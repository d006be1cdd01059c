/*
 * Describes one pointer or touch event in a visual area: the action, left-button state, logic and
 * physical points, container bounds, axis units, pixel scales and sources. MultiRegionPointInfo
 * extends it with a list of the same event expressed in several areas, with the primary point
 * first, plus a parallel list of those areas. Instances are either built whole by a constructor or
 * refilled in place through SetFieldValue, and receivers set Handled to mark the event consumed.
 */
using System.Collections.Generic;
using System.Linq;

using Alsaren.DataTypes;
using Alsaren.Enums;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Enums;
using Alsaren.Models.Base.VisualAreas;

namespace Alsaren.Modules.RenderModule
{
    public class PointInfo
    {
        public PointInfo(IVisualArea visualArea, PointAction pointAction, bool leftMouseButtonPressed, DPoint logicPoint, DPoint phyPoint, DRect containerBound, Unit xUnit, Unit yUnit, object originalSource, object dragItem, double pixelPerX = 0, double pixelPerY = 0)
        {
            PhyPoint = phyPoint;
            DragItem = dragItem;
            OriginalSource = originalSource;
            Action = pointAction;
            LeftButtonPressed = leftMouseButtonPressed;
            VisualArea = visualArea;
            YUnit = yUnit;
            XUnit = xUnit;
            ContainerBound = containerBound;
            LogicPoint = logicPoint;
            PixelPerX = pixelPerX;
            PixelPerY = pixelPerY;
        }

        /// <summary>
        /// Overwrites every field the full constructor sets, and also LeftButtonUp, which is reset
        /// to null when that argument is omitted. Handled and IsTouchPromotedMouseEvent keep their
        /// values.
        /// </summary>
        public void SetFieldValue(IVisualArea visualArea, PointAction pointAction, bool leftMouseButtonPressed, DPoint logicPoint, DPoint phyPoint, DRect containerBound, Unit xUnit, Unit yUnit, object originalSource, object dragItem, double pixelPerX = 0, double pixelPerY = 0, bool? leftButtonUp = null)
        {
            PhyPoint = phyPoint;
            DragItem = dragItem;
            OriginalSource = originalSource;
            Action = pointAction;
            LeftButtonPressed = leftMouseButtonPressed;
            VisualArea = visualArea;
            YUnit = yUnit;
            XUnit = xUnit;
            ContainerBound = containerBound;
            LogicPoint = logicPoint;
            PixelPerX = pixelPerX;
            PixelPerY = pixelPerY;
            LeftButtonUp = leftButtonUp;
        }

        public PointInfo(IVisualArea visualArea)
        {
            VisualArea = visualArea;
        }

        public PointInfo()
        { }

        /// <summary>
        /// 视区
        /// </summary>
        public IVisualArea VisualArea { get; private set; }

        /// <summary>
        /// 事件动作
        /// </summary>
        public PointAction Action { get; private set; }

        /// <summary>
        /// 是否按下鼠标左键
        /// </summary>
        public bool LeftButtonPressed { get; private set; }

        /// <summary>
        /// 逻辑坐标
        /// </summary>
        public DPoint LogicPoint { get; private set; }

        /// <summary>
        /// 物理坐标
        /// </summary>
        public DPoint PhyPoint { get; private set; }

        /// <summary>
        /// 容器边界
        /// </summary>
        public DRect ContainerBound { get; private set; }

        /// <summary>
        /// x轴坐标单位类型
        /// </summary>
        public Unit XUnit { get; private set; }

        /// <summary>
        /// y轴坐标单位类型
        /// </summary>
        public Unit YUnit { get; private set; }

        /// <summary>
        /// 原始触发事件对象
        /// </summary>
        public object OriginalSource { get; private set; }

        /// <summary>
        /// 拖拽的元素
        /// </summary>
        public object DragItem { get; private set; }

        /// <summary>
        /// PixelPerX and PixelPerY stay 0 when the caller passes no scale.
        /// </summary>
        public double PixelPerX { get; private set; }

        public double PixelPerY { get; private set; }

        public bool Handled
        {
            get;
            set;
        }

        #region touch

        /// <summary>
        ///  Avoid Duplicate Mouse and touch operation
        /// </summary>
        public bool IsTouchPromotedMouseEvent { get; set; }

        /// <summary>
        /// 是否左鼠标释放
        /// </summary>
        public bool? LeftButtonUp { get; set; }

        #endregion touch
    }

    public class MultiRegionPointInfo : PointInfo
    {
        public NotificationList<IVisualArea> AllAreas { get; private set; }

        public NotificationList<PointInfo> AllRegionPoints { get; private set; }

        /// <summary>
        /// The primary point goes to index 0, with otherPoints after it in their order. AllAreas is
        /// built from the same list, so index i of both lists refers to the same point. The
        /// source's LeftButtonUp and Handled are not copied.
        /// </summary>
        public MultiRegionPointInfo(PointInfo point, IEnumerable<PointInfo> otherPoints)
            : base(point.VisualArea, point.Action, point.LeftButtonPressed, point.LogicPoint, point.PhyPoint, point.ContainerBound, point.XUnit, point.YUnit, point.OriginalSource, point.DragItem, point.PixelPerX, point.PixelPerY)
        {
            var points = new NotificationList<PointInfo>() { point };
            points.AddRange(otherPoints);

            AllRegionPoints = points;
            IsTouchPromotedMouseEvent = point.IsTouchPromotedMouseEvent;
            AllAreas = new NotificationList<IVisualArea>(AllRegionPoints.Select(x => x.VisualArea));
        }

        /// <summary>
        /// Both lists start empty here; RenderServiceImpl fills them after construction, inserting
        /// the primary point at index 0.
        /// </summary>
        public MultiRegionPointInfo()
        {
            AllRegionPoints = new NotificationList<PointInfo>();
            AllAreas = new NotificationList<IVisualArea>();
        }

        /// <summary>
        /// Removes entries from the end down to index 1, keeping only the primary point and its
        /// area; with three points it removes index 2, then index 1. Zero or one point leaves both
        /// lists untouched. This relies on AllAreas being at least as long as AllRegionPoints and
        /// index-aligned with it.
        /// </summary>
        public void ResetToSinglePoint()
        {
            var regionPoints = AllRegionPoints;
            var regionAreas = AllAreas;
            for (int i = AllRegionPoints.Count - 1; i > 0; i--)
            {
                regionPoints.RemoveAt(i);
                regionAreas.RemoveAt(i);
            }
        }
    }
}
