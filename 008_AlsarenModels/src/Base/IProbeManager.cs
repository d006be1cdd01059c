/*
 * Owns the probe slots and the probe catalogue: supported and available probe types, predefined
 * applications, supported modes, parameter metadata and category configuration, plus the scan
 * image and scan controller. Initialize, InitializeProbeSlots and Terminate manage its lifetime.
 * ProbeSlotCountChanged reports changes to the slot collection, and Dispatcher exposes the WPF
 * dispatcher it works with.
 */
using System;
using System.Windows.Threading;
using Alsaren.Infrastructure.Collections;
using Alsaren.Models.Base.Modes;
using Alsaren.Models.Base.ParamMetas;
using Alsaren.Models.Base.ProbeAndApplications;
using Alsaren.Models.Base.Modes.ParamCategories;

namespace Alsaren.Models.Base
{
    public interface IProbeManager
    {
        Dispatcher Dispatcher { get; }

        IProbeSlot ActiveSlot { get; }

        IProbe ActiveVisualProbe { get; }

        /// <summary>
        /// A settable factory that maps a probe type to a probe; CreateProbe takes the same input
        /// type.
        /// </summary>
        Func<ProbeTypeInfo, IProbe> CreateProbeHandler { get; set; }

        IParameterMetasManager ParamMetasManager { get; }

        IReadableList<ApplicationCategoryInfo> PreDefinedApplications { get; }

        IReadableList<IProbeSlot> ProbeSlots { get; }

        int ProbeSlotCount { get; }

        IScanImage ScanImage { get; }

        /// <summary>
        /// IScanController
        /// </summary>
        IScanController ScannController { get; }

        IReadableList<ProbeTypeInfo> SupportedProbes { get; }

        ProbeTypeInfo[] AvailableProbes { get; }

        IReadableList<IModeMeta> SupportedModes { get; }

        IParamCategoryConfigurationManager ParamCategoryContainerManager { get; }

        #region Events
        event CollectionChangedEventHandler<IProbeSlot> ProbeSlotCountChanged;

        #endregion

        IProbe CreateProbe(ProbeTypeInfo probeTypeInfo);

        void Initialize();

        void InitializeProbeSlots();

        void Terminate();

        void HormUpdateProbeSlots();
        void HormReInitProbeAppConfiguration();
    }
}
