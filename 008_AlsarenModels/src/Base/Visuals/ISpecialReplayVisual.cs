/*
 * Specializes IReplayVisual with a name, an AllowMeasure flag and grouped special parameters that
 * raise SpecialParametersChanged. It has Replayed and Released events, a Release method and a
 * lookup of an IVisualArea by VisualAreaTypeEnum. Instances come from
 * ISpecialReplayVisualGetter.GetReplayVisual, reachable through
 * IScanImage.SpecialReplayVisualGetter.
 */
using System;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Enums;
using Alsaren.DataManager.Infrastructure.Records;
using Alsaren.Models.Base.Visuals;
using Alsaren.Models.Base.Modes;
using Alsaren.Models.Base.VisualAreas;
using Alsaren.Models.Base;

namespace Alsaren.Models.Base.Visuals
{
    public interface ISpecialReplayVisual : IReplayVisual
    {
        event EventHandler Replayed;
        event EventHandler Released;

        /// <summary>
        /// 回放可视对象的名称.
        /// </summary>
        /// <value>The name.</value>
        String Name { get; }

        /// <summary>
        /// 是否允许进行测量操作.
        /// </summary>
        /// <value><c>true</c> if [allow measure]; otherwise, <c>false</c>.</value>
        Boolean AllowMeasure { get; }

        #region Specialized Parameter Impl.

        IReadableList<SpecialParameterGroup> SpecialParameters { get; }

        event EventHandler SpecialParametersChanged;

        void Release();
        IVisualArea GetVisualArea(VisualAreaTypeEnum areaType);
        #endregion
    }
}
