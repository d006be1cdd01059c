using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Alsaren.Acq;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Interfaces;
using Alsaren.Models.Base.DataAcq;
using Alsaren.Models.Base.Modes;
using Alsaren.Models.Base.Modes.ParamCategories;
using Alsaren.Models.Base.ParamMetas;
using Alsaren.Models.Base.ProbeAndApplications;

namespace Alsaren.Models.Base
{
    /// <summary>
    /// Written from its callers: the workstation's probe manager. It holds the probe ports
    /// (slots), the probes and applications the product supports (the probe and application
    /// configuration), the parameter metas of the modes, the scan image with its live visual, and
    /// the acquisition's controller. A port gets a probe when the acquisition reports one plugged
    /// in (<see cref="ProbeSlot.OnProbeConnected"/>), which it does once the services are started
    /// (PostInitialize).
    /// </summary>
    public class ProbeManager : IProbeManager, IPostInitialize
    {
        private readonly string _paramMetasRootPath;
        private readonly ScanController _scanController = new ScanController();
        private readonly NotificationList<IProbeSlot> _probeSlots = new NotificationList<IProbeSlot>();
        private readonly Dictionary<int, string> _physicalNames = new Dictionary<int, string>();
        private IParameterMetasManager _paramMetasManager;
        private IParamCategoryConfigurationManager _paramCategoryContainerManager;
        private ScanImage _scanImage;

        /// <param name="paramMetasRootPath">The folder of the modes' parameter definitions (common, tissue, flow, doppler, ...).</param>
        public ProbeManager(string paramMetasRootPath)
        {
            _paramMetasRootPath = paramMetasRootPath;
            ScannController = _scanController;
            SupportedProbes = new NotificationList<ProbeTypeInfo>();
            PreDefinedApplications = new NotificationList<ApplicationCategoryInfo>();
            PreApplicationCategoryInfos = new List<ApplicationCategoryInfo>();
            AvailableProbes = new ProbeTypeInfo[0];
            SupportedModes = new NotificationList<IModeMeta>();
            ProbeSlots = _probeSlots;
        }

        public IProbeSlot ActiveSlot { get; private set; }

        public IProbe ActiveVisualProbe
        {
            get { return ActiveSlot != null ? ActiveSlot.ConnectedProbe : null; }
        }

        public Func<ProbeTypeInfo, PhysicalProbeId, IProbe> CreateProbeHandler { get; set; }

        /// <summary>
        /// The parameter metas, read from the folder given at construction on first use; null
        /// while that folder lacks the modes' definitions.
        /// </summary>
        public IParameterMetasManager ParamMetasManager
        {
            get
            {
                if (_paramMetasManager == null)
                {
                    try
                    {
                        _paramMetasManager = new ParameterMetasManager(_paramMetasRootPath);
                    }
                    catch (FileNotFoundException e)
                    {
                        Logger.WriteLineError("Parameter metas not loaded from {0}: {1}", _paramMetasRootPath, e.Message);
                    }
                }
                return _paramMetasManager;
            }
        }

        public IReadableList<ApplicationCategoryInfo> PreDefinedApplications { get; private set; }

        public IReadableList<IProbeSlot> ProbeSlots { get; private set; }

        public int ProbeSlotCount
        {
            get { return _probeSlots.Count; }
        }

        public IScanImage ScanImage
        {
            get { return _scanImage; }
        }

        public IScanController ScannController { get; private set; }

        public IReadableList<ProbeTypeInfo> SupportedProbes { get; private set; }

        public ProbeTypeInfo[] AvailableProbes { get; private set; }

        public IReadableList<IModeMeta> SupportedModes { get; private set; }

        public IParamCategoryConfigurationManager ParamCategoryContainerManager
        {
            get
            {
                if (_paramCategoryContainerManager == null)
                {
                    var manager = new ParamCategoryConfigurationManager(SupportedProbes);
                    manager.GetParamCategoryConfiguration().LoadContainers();
                    _paramCategoryContainerManager = manager;
                }
                return _paramCategoryContainerManager;
            }
        }

        public bool Terminating { get; private set; }

        /// <summary>
        /// The acquisition hardware is a stand-in here.
        /// </summary>
        public bool HwExists
        {
            get { return false; }
        }

        public bool IsWlanProbeOccupied { get; private set; }

        public List<ApplicationCategoryInfo> PreApplicationCategoryInfos { get; private set; }

        public event CollectionChangedEventHandler<IProbeSlot> ProbeSlotCountChanged;

        public event EventHandler ActiveProbeSlotRemoved;

        /// <summary>
        /// Reads the probes and applications the product supports, its modes (section ModeMetas:
        /// the names of each meta mode's modes) and makes the scan image; a product with no probe
        /// configured supports none.
        /// </summary>
        public void Initialize()
        {
            try
            {
                var configuration = ProbeApplicationConfigurationManager.Instance;
                SupportedProbes = new NotificationList<ProbeTypeInfo>(configuration.AvailableProbeTypeInfos);
                AvailableProbes = configuration.ProbeTypeInfos.ToArray();
                PreApplicationCategoryInfos = configuration.PreApplicationCategoryInfos;
                PreDefinedApplications = new NotificationList<ApplicationCategoryInfo>(PreApplicationCategoryInfos);
                // A probe type offers the applications of its categories.
                foreach (var probe in configuration.AvailableProbeTypeInfos)
                {
                    foreach (var application in probe.CategoryInfos.SelectMany(x => x.Applications))
                    {
                        probe.ApplicationInfos[application.Id] = application;
                    }
                }
            }
            catch (NotSupportedException e)
            {
                Logger.WriteLineError("Probe manager: {0}", e.Message);
            }
            var modes = new NotificationList<IModeMeta>();
            foreach (var metaModes in ResourceManager.AppSetting("ModeMetas"))
            {
                var metaMode = (MetaModeEnum)Enum.Parse(typeof(MetaModeEnum), metaModes.Key);
                modes.AddRange(metaModes.Value.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(x => new ModeMeta(x, metaMode)));
            }
            SupportedModes = modes;
            _scanImage = new ScanImage(this);
            _scanImage.Initialize();
            InitializeProbeSlots();
        }

        /// <summary>
        /// One slot per probe port of the machine (setting Probes/SlotCount); the first is the
        /// active one.
        /// </summary>
        public void InitializeProbeSlots()
        {
            var removed = _probeSlots.ToList();
            _probeSlots.Clear();
            var count = ResourceManager.GetValue("Probes", "SlotCount", 4);
            for (var i = 0; i < count; i++)
            {
                _probeSlots.Add(new ProbeSlot(this, i));
            }
            var handler = ProbeSlotCountChanged;
            if (handler != null)
            {
                handler(this, new CollectionChangedArgs<IProbeSlot>(removed, _probeSlots.ToList()));
            }
            if (ActiveSlot != null && removed.Contains(ActiveSlot))
            {
                ActiveSlot = null;
                var activeRemoved = ActiveProbeSlotRemoved;
                if (activeRemoved != null) activeRemoved(this, EventArgs.Empty);
            }
            if (_probeSlots.Count > 0)
            {
                _probeSlots[0].ForceActive();
            }
        }

        /// <summary>
        /// The acquisition polls its probe ports once the services it reports to are there.
        /// </summary>
        public void PostInitialize()
        {
            _scanController.ProbeSlotChanged += OnProbeSlotChanged;
            _scanController.PollProbes();
        }

        public IProbe CreateProbe(ProbeTypeInfo probeTypeInfo, PhysicalProbeId ttCode)
        {
            var handler = CreateProbeHandler;
            return handler != null ? handler(probeTypeInfo, ttCode) : new GeneralProbe(probeTypeInfo, ttCode);
        }

        public void Terminate()
        {
            Terminating = true;
            ScannController.ForceStart(false);
            if (_scanImage != null)
            {
                _scanImage.Dispose();
            }
        }

        public bool TryGetPhysicalName(int ttCodePhysicalId, out string name)
        {
            return _physicalNames.TryGetValue(ttCodePhysicalId, out name);
        }

        public void ResetWlanProbeState()
        {
            IsWlanProbeOccupied = false;
        }

        /// <summary>
        /// A probe of a type the product supports, plugged into a port, is connected to its slot;
        /// one pulled out leaves it.
        /// </summary>
        private void OnProbeSlotChanged(object sender, ProbeSlotEventData e)
        {
            var slot = _probeSlots.OfType<ProbeSlot>().FirstOrDefault(x => x.ConnectionId == e.Connector);
            string name;
            if (slot == null)
            {
                return;
            }
            if (e.EventId == ProbeSlotStateEnum.ProbeRemoved)
            {
                slot.OnProbeDisconnected();
            }
            else if (e.EventId == ProbeSlotStateEnum.ProbeInserted && _scanController.TryGetProbeName(e.TTCode.PhysicalId, out name))
            {
                var typeInfo = SupportedProbes.FirstOrDefault(x => x.Name == name);
                if (typeInfo == null)
                {
                    Logger.WriteLineError("Probe {0} in port {1} is not supported.", name, e.Connector);
                    return;
                }
                _physicalNames[e.TTCode.PhysicalId] = name;
                slot.OnProbeConnected(typeInfo, e.TTCode);
            }
        }

        /// <summary>
        /// Makes the slot the active one; the live visual takes its probe.
        /// </summary>
        internal void Activate(ProbeSlot slot)
        {
            var previous = ActiveSlot as ProbeSlot;
            ActiveSlot = slot;
            if (previous != null && previous != slot)
            {
                previous.OnStateChanged();
            }
            slot.OnStateChanged();
            if (_scanImage != null)
            {
                _scanImage.LiveVisual.SetLiveProbe();
            }
        }
    }
}
