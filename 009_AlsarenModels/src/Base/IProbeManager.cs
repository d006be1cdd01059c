/*
 * Manages the probe slots, the active probe and what the system can image with them. That covers
 * supported and available probe types, supported modes, predefined applications, parameter
 * metadata and category configuration. Probes are produced through CreateProbe, and a settable
 * CreateProbeHandler takes the same inputs. Initialize, InitializeProbeSlots and Terminate are the
 * lifecycle calls. Slot changes are reported through ProbeSlotCountChanged, with a separate event
 * when the active slot goes away.
 */
using System;
using System.Collections.Generic;
using Alsaren.Acq;
using Alsaren.Infrastructure.Collections;
using Alsaren.Models.Base.Modes;
using Alsaren.Models.Base.Modes.ParamCategories;
using Alsaren.Models.Base.ParamMetas;
using Alsaren.Models.Base.ProbeAndApplications;

namespace Alsaren.Models.Base
{
    /// <summary>
    /// 探头管理接口.
    /// </summary>
    /// <remarks>负责管理探头和对应的成像功能.</remarks>
    public interface IProbeManager
    {
        /// <summary>
        /// 当前的探头槽.
        /// </summary>
        IProbeSlot ActiveSlot { get; }

        /// <summary>
        /// 得到当前探头.
        /// </summary>
        IProbe ActiveVisualProbe { get; }

        /// <summary>
        /// Settable factory with the same inputs as CreateProbe: the probe type description and the
        /// physical probe id.
        /// </summary>
        Func<ProbeTypeInfo, PhysicalProbeId, IProbe> CreateProbeHandler { get; set; }

        IParameterMetasManager ParamMetasManager { get; }

        IReadableList<ApplicationCategoryInfo> PreDefinedApplications { get; }
        IReadableList<IProbeSlot> ProbeSlots { get; }

        /// <summary>
        /// Count that accompanies ProbeSlots; additions and removals arrive as collection changes
        /// of IProbeSlot through ProbeSlotCountChanged.
        /// </summary>
        int ProbeSlotCount { get; }

        IScanImage ScanImage { get; }

        IScanController ScannController { get; }

        IReadableList<ProbeTypeInfo> SupportedProbes { get; }

        /// <summary>
        /// 获得所有系统支持的探头
        /// </summary>
        ProbeTypeInfo[] AvailableProbes { get; }

        /// <summary>
        /// 得到当前系统支持的成像模式元信息.
        /// </summary>
        IReadableList<IModeMeta> SupportedModes { get; }

        IParamCategoryConfigurationManager ParamCategoryContainerManager { get; }

        bool Terminating { get; }

        /// <summary>
        /// 硬件是否存在
        /// </summary>
        bool HwExists { get; }

        bool IsWlanProbeOccupied { get; }

        List<ApplicationCategoryInfo> PreApplicationCategoryInfos { get; }

        event CollectionChangedEventHandler<IProbeSlot> ProbeSlotCountChanged;

        /// <summary>
        /// Raised when the slot that was active is removed, apart from the general slot-count
        /// notification.
        /// </summary>
        event EventHandler ActiveProbeSlotRemoved;

        /// <summary>
        /// 创建探头.
        /// </summary>
        IProbe CreateProbe(ProbeTypeInfo probeTypeInfo, PhysicalProbeId ttCode);

        void Initialize();

        void InitializeProbeSlots();

        void Terminate();

        /// <summary>
        /// 从TTCode的探头Id转换成探头的名称
        /// </summary>
        bool TryGetPhysicalName(int ttCodePhysicalId, out string name);

        void ResetWlanProbeState();
    }
}
