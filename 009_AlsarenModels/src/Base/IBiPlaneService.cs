using System;
using Alsaren.Models.Base.ProbeAndApplications;

namespace Alsaren.Models.Base
{
    /// <summary>
    /// 双幅状态
    /// </summary>
    public interface IBiPlaneService
    {
        /// <summary>
        /// 切换双幅之前的拓扑Id
        /// </summary>
        /// <remarks>该属性仅在EPIQ3/EPIQ3Pro产生影响</remarks>
        string PreviousApplicationId { get; }

        event EventHandler StateChanged;

        /// <summary>
        /// 双幅对比是否同步
        /// </summary>
        bool IsSync { get; }

        /// <summary>
        /// 双幅线阵左幅是否同步
        /// </summary>
        /// <remarks>是否同步双幅线阵图像左侧显示,仅用于双幅线阵同步时：某些模式无需左侧显示</remarks>
        bool IsSyncLeftLinear { get; }

        /// <summary>
        /// 是否可以切入双幅
        /// </summary>
        bool CanDoBiPlane { get; }

        /// <summary>
        /// 双幅对比(按照configuration情景数据，进行逻辑拓扑替换、模式PIP参数更新)
        /// </summary>
        /// <param name="needSwitchArea">是否需要更新图像区域</param>
        void SwitchBiPlane(bool needSwitchArea);

        /// <summary>
        /// 开始同步双幅
        /// </summary>
        /// <param name="isStart">开始或者停止该功能</param>
        /// <param name="syncLeftLinear">双幅线阵时左侧是否参与同步</param>
        void StartSyncDisp(bool isStart, bool syncLeftLinear);

        /// <summary>
        /// The returned bool reports whether the probe change was triggered.
        /// </summary>
        bool TriggerProbeChanged();

        /// <summary>
        /// Overloads answer the same question for a live probe or for probe type info.
        /// </summary>
        bool IsBiPlaneProbe(IProbe probe);
        bool IsBiPlaneProbe(ProbeTypeInfo probeTypeInfo);
    }
}
