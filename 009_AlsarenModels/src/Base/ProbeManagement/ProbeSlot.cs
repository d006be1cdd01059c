using System;
using System.Collections.Generic;
using Alsaren.Acq;
using Alsaren.Infrastructure;
using Alsaren.Models.Base.ProbeAndApplications;

namespace Alsaren.Models.Base
{
    /// <summary>
    /// Written from its callers: one probe port of the probe manager. It is empty until the
    /// acquisition reports a probe plugged into it; its application is the connected probe's.
    /// </summary>
    public class ProbeSlot : IProbeSlot
    {
        private readonly ProbeManager _manager;
        private ProbeStates _probeState = ProbeStates.DisConnected;

        public ProbeSlot(ProbeManager manager, int connectionId)
        {
            _manager = manager;
            ConnectionId = connectionId;
        }

        public event EventHandler ProbeStateChanged;

        public event EventHandler<ProbeStatesEventArgs> ProbeStateChanging;

        /// <summary>
        /// The connected probe's application; setting it changes the probe's application and
        /// makes it the application the probe type starts with.
        /// </summary>
        public ApplicationInfo Application
        {
            get { return ConnectedProbe != null ? ConnectedProbe.Application : null; }
            set
            {
                if (ConnectedProbe == null || value == null)
                {
                    return;
                }
                if (ConnectedProbe.ForceChangeApplication(value))
                {
                    ConnectedProbe.TypeInfo.PreferredApplication = value.Id;
                }
            }
        }

        public List<ApplicationCategoryInfo> CategoryInfos
        {
            get { return ConnectedProbe != null ? ConnectedProbe.TypeInfo.CategoryInfos : new List<ApplicationCategoryInfo>(); }
        }

        public IProbe ConnectedProbe { get; private set; }

        public int ConnectionId { get; private set; }

        public string Icon
        {
            get
            {
                var typeInfo = ConnectedProbe != null ? ConnectedProbe.TypeInfo : ProbeApplicationConfiguration.EmptyProbeTypeInfo;
                return typeInfo != null && typeInfo.DisplayImage != null ? typeInfo.DisplayImage : string.Empty;
            }
        }

        public bool IsActive
        {
            get { return _manager.ActiveSlot == this; }
        }

        public bool IsEmpty
        {
            get { return ConnectedProbe == null; }
        }

        public string ProbeName
        {
            get { return ConnectedProbe != null ? ConnectedProbe.Name : "No Probe"; }
        }

        public string PhysicalDisplayName
        {
            get { return ConnectedProbe != null ? ConnectedProbe.PhysicalDisplayName : ProbeName; }
        }

        /// <summary>
        /// The probe's IPN (its part number) as the setting ProbeIPN names it for the probe type.
        /// </summary>
        public string ProbeIpn
        {
            get { return ConnectedProbe != null ? ResourceManager.GetValue("ProbeIPN", ConnectedProbe.Name, string.Empty) : string.Empty; }
        }

        public PhysicalProbeId ProbeTTCode
        {
            get { return ConnectedProbe != null ? ConnectedProbe.TTCode : PhysicalProbeId.Empty; }
        }

        public bool IsUnknown
        {
            get { return ConnectedProbe != null && ConnectedProbe.TypeInfo == ProbeApplicationConfiguration.UnknowProbeTypeInfo; }
        }

        public ProbeStates ProbeState
        {
            get { return _probeState; }
        }

        /// <summary>
        /// Makes this the active slot; the live visual scans with its probe.
        /// </summary>
        public void ForceActive()
        {
            _manager.Activate(this);
        }

        /// <summary>
        /// Hands the application's parameters to the acquisition with the live visual.
        /// </summary>
        public void SynchToHardWare()
        {
            if (IsActive && _manager.ScanImage != null)
            {
                _manager.ScanImage.LiveVisual.SetLiveProbe();
            }
        }

        /// <summary>
        /// No probe voltage is set ahead by the acquisition stand-in.
        /// </summary>
        public void PreSetNextProbeVoltage()
        {
        }

        /// <summary>
        /// The acquisition reports a probe of the type plugged into this port.
        /// </summary>
        internal void OnProbeConnected(ProbeTypeInfo typeInfo, PhysicalProbeId ttCode)
        {
            var probe = _manager.CreateProbe(typeInfo, ttCode);
            probe.OnConnected(ConnectionId);
            ConnectedProbe = probe;
            OnStateChanged();
            if (IsActive)
            {
                SynchToHardWare();
            }
        }

        /// <summary>
        /// The acquisition reports the probe pulled out of this port.
        /// </summary>
        internal void OnProbeDisconnected()
        {
            if (ConnectedProbe != null)
            {
                ConnectedProbe.OnDisConnected();
                ConnectedProbe = null;
                OnStateChanged();
                SynchToHardWare();
            }
        }

        internal void OnStateChanged()
        {
            var state = ConnectedProbe == null ? ProbeStates.DisConnected : (IsActive ? ProbeStates.Active : ProbeStates.Connected);
            if (state == _probeState)
            {
                return;
            }
            var changing = ProbeStateChanging;
            if (changing != null)
            {
                changing(this, new ProbeStatesEventArgs(_probeState, state));
            }
            _probeState = state;
            var changed = ProbeStateChanged;
            if (changed != null)
            {
                changed(this, EventArgs.Empty);
            }
        }
    }
}
