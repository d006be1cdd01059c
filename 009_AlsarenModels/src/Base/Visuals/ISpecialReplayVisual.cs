using System;
using Alsaren.Enums;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.DataTypes;
using Alsaren.Infrastructure.Enums;
using Alsaren.Models.Base.Parameters;
using Alsaren.Models.Base.VisualAreas;

namespace Alsaren.Models.Base.Visuals
{
    /// <summary>
    /// 特殊回放图像接口,例如“Ln”和/或“Compound”.
    /// </summary>
    /// <remarks>
    /// <para>访问它的“PrimaryTissureArea”属性.</para>
    /// </remarks>
    public interface ISpecialReplayVisual : IReplayVisual
    {
        /// <summary>
        /// 发生在回放图像时触发.
        /// </summary>
        event EventHandler Replayed;

        /// <summary>
        /// 当释放时触发.
        /// </summary>
        event EventHandler Released;

        /// <summary>
        /// 特殊回放图像的名称.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// 是否允许测量.
        /// </summary>
        bool AllowMeasure { get; }

        /// <summary>
        /// 特殊的回放图片的参数列表,但不包括它的主要部分"组织区"的参数,例如"螺旋桨角度".
        /// </summary>
        IReadableList<SpecialParameterGroup> SpecialParameters { get; }

        /// <summary>
        /// 当特殊参数改变时触发.
        /// </summary>
        event EventHandler SpecialParametersChanged;

        /// <summary>
        /// 释放回放的图像.
        /// </summary>
        void Release();

        /// <summary>
        /// 获取指定的视觉区域,不能在回放时.
        /// </summary>
        /// <param name="areaType">视觉区域的类型.</param>
        /// <returns>视觉区域.</returns>
        IVisualArea GetVisualArea(VisualAreaTypeEnum areaType);
    }
}
