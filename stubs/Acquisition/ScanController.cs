using System;
using System.Collections.Generic;
using System.Linq;
using Alsaren.Acq;
using Alsaren.DataManager.Infrastructure;
using Alsaren.Enums;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Models.Base.Modes;
using Alsaren.Models.Base.Parameters;

namespace Alsaren.Models.Base.DataAcq
{
    /// <summary>
    /// Stands in for the acquisition hardware's controller (the front end that scans, the
    /// scanners of each scan type), which is not in the sources. No hardware is driven: the
    /// parameters the modes download are kept and read back per object, live scanning is a
    /// state that stoppers hold off while they last, and no frame and no hardware error ever
    /// comes. The machine has one probe plugged into its first port, the one the setting
    /// Acquisition/Probe names (none when unset); the probe types it knows and the modes each
    /// scans are the section Acquisition-ProbeModes (probe name = mode names), a probe's code
    /// being its place there, from 1. It scans the probe manager's live visual: for each tissue
    /// mode working there it reports where the scan ends (Combine_DepthEnd, in metres: the mode's
    /// Depth, in cm) as the engine does. It is compiled into the workstation (it implements its
    /// IScanController, and the about page casts the probe manager's controller to it).
    /// </summary>
    public class ScanController : IScanController
    {
        private readonly object _locker = new object();
        private readonly Dictionary<KeyValuePair<RecordParams, object>, object> _parameters = new Dictionary<KeyValuePair<RecordParams, object>, object>();
        private readonly IList<KeyValuePair<string, string>> _probeModes = ResourceManager.AppSetting("Acquisition-ProbeModes");
        private readonly string _probe = ResourceManager.AppSettings("Acquisition", "Probe", string.Empty);
        private readonly Dictionary<IMode, EventHandler> _scanned = new Dictionary<IMode, EventHandler>();
        private int _stoppers;
        private bool _start;

        /// <summary>
        /// A probe plugged into a port or pulled out of it (its port and code).
        /// </summary>
        public event EventHandler<ProbeSlotEventData> ProbeSlotChanged;

        /// <summary>
        /// Raised by the hardware on an acquisition error; this stand-in has none.
        /// </summary>
        public event EventHandler<AcqErrorHandlerEventArgs> HardwareError;

        /// <summary>
        /// Live scanning: set while no stopper holds the acquisition.
        /// </summary>
        public bool Start
        {
            get { lock (_locker) return _start && _stoppers == 0; }
            set { lock (_locker) _start = value; }
        }

        public bool ThreedProbesRunning
        {
            get { return false; }
        }

        public bool EnableBackendCommunication
        {
            get { return false; }
        }

        public void SetParameter(RecordParams parameterName, object objectId, object data)
        {
            lock (_locker)
            {
                _parameters[new KeyValuePair<RecordParams, object>(parameterName, objectId)] = data;
            }
        }

        public void SetParameter(RecordParams parameterName, object data)
        {
            SetParameter(parameterName, null, data);
        }

        /// <summary>
        /// The value last set for the parameter and object; null for one never set.
        /// </summary>
        public object GetParameter(RecordParams parameterName, object objectId)
        {
            lock (_locker)
            {
                object data;
                return _parameters.TryGetValue(new KeyValuePair<RecordParams, object>(parameterName, objectId), out data) ? data : null;
            }
        }

        public void ForceStart(bool start, bool checkFrame = false)
        {
            Start = start;
        }

        public IScanner CreateScanner(ScanTypeEnum name)
        {
            return new Scanner(name);
        }

        /// <summary>
        /// Holds the acquisition stopped until disposed.
        /// </summary>
        public IDisposable CreateAcqStopper()
        {
            return new Stopper(this);
        }

        /// <summary>
        /// Starts scanning at once; disposing it changes nothing.
        /// </summary>
        public IDisposable QuickStartScan()
        {
            Start = true;
            return new Stopper(null);
        }

        public void WaitFirstFrameRender()
        {
        }

        public void PreFreezeSynchronize()
        {
        }

        public void ResetTimeout()
        {
        }

        /// <summary>
        /// Whether the plugged-in probe scans the mode; defined when some probe type scans it.
        /// </summary>
        public bool SupportMode(string modeName, out bool defined)
        {
            defined = _probeModes.Any(x => Modes(x.Value).Contains(modeName));
            return _probeModes.Any(x => x.Key == _probe && Modes(x.Value).Contains(modeName));
        }

        /// <summary>
        /// The first polling of the probe ports: the probe plugged in is reported, with its code.
        /// </summary>
        public void PollProbes()
        {
            ServiceManager.Instance.GetService<IProbeManager>().ScanImage.LiveVisual.PreWorkingModesChanged += OnWorkingModesChanged;
            var handler = ProbeSlotChanged;
            if (!string.IsNullOrEmpty(_probe) && handler != null)
            {
                var code = _probeModes.Select(x => x.Key).ToList().IndexOf(_probe) + 1;
                handler(this, new ProbeSlotEventData(ProbeSlotStateEnum.ProbeInserted, 0, new PhysicalProbeId(code)));
            }
        }

        /// <summary>
        /// A tissue mode starting to work is scanned to its depth: where its scan ends is reported
        /// then and whenever its depth changes, until it stops working.
        /// </summary>
        private void OnWorkingModesChanged(object sender, CollectionChangedArgs<IMode> e)
        {
            foreach (var mode in e.RemovedItems.Where(_scanned.ContainsKey).ToList())
            {
                mode.Parameters.TryGetItem(RecordParams.Depth).ValueChanged -= _scanned[mode];
                _scanned.Remove(mode);
            }
            foreach (var mode in e.AddedItems.Where(x => x is ITissue && !_scanned.ContainsKey(x)))
            {
                var depth = mode.Parameters.TryGetItem(RecordParams.Depth) as FloatParameter;
                var end = mode.Parameters.TryGetItem(RecordParams.Combine_DepthEnd) as FloatParameter;
                if (depth != null && end != null)
                {
                    EventHandler report = (s, a) => end.Value = depth.Value / 100;
                    depth.ValueChanged += report;
                    _scanned[mode] = report;
                    report(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// The probe type a probe's code names; none for a code it does not know.
        /// </summary>
        public bool TryGetProbeName(int code, out string name)
        {
            name = code > 0 && code <= _probeModes.Count ? _probeModes[code - 1].Key : null;
            return name != null;
        }

        private static string[] Modes(string modes)
        {
            return modes.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        }

        public bool RequestGc(bool fullGc, bool freezeOnly = true)
        {
            if (freezeOnly && Start)
            {
                return false;
            }
            GC.Collect(fullGc ? GC.MaxGeneration : 0);
            return true;
        }

        /// <summary>
        /// The front end is powered with the hardware: off stops scanning.
        /// </summary>
        public void OnHwPowerOnOff(bool powerOff)
        {
            if (powerOff)
            {
                Start = false;
            }
        }

        public void Stop3DMotorDriverIfNeeded()
        {
        }

        private sealed class Stopper : IDisposable
        {
            private ScanController _owner;

            public Stopper(ScanController owner)
            {
                _owner = owner;
                if (_owner != null)
                {
                    lock (_owner._locker) _owner._stoppers++;
                }
            }

            public void Dispose()
            {
                if (_owner != null)
                {
                    lock (_owner._locker) _owner._stoppers--;
                    _owner = null;
                }
            }
        }

        /// <summary>
        /// One scan type's scanner: keeps the parameters set on it.
        /// </summary>
        private sealed class Scanner : IScanner
        {
            private readonly ScanTypeEnum _name;
            private readonly Dictionary<RecordParams, object> _parameters = new Dictionary<RecordParams, object>();

            public Scanner(ScanTypeEnum name)
            {
                _name = name;
            }

            public void SetParameter(RecordParams name, object value)
            {
                lock (_parameters) _parameters[name] = value;
            }

            public object GetParameter(RecordParams name)
            {
                lock (_parameters)
                {
                    object value;
                    return _parameters.TryGetValue(name, out value) ? value : null;
                }
            }

            public ScanTypeEnum Name()
            {
                return _name;
            }
        }
    }

    /// <summary>
    /// An acquisition error the hardware reports (its HwErrorMsgId number).
    /// </summary>
    public class AcqErrorHandlerEventArgs : EventArgs
    {
        public AcqErrorHandlerEventArgs(HwErrorMsgId errorMsgId)
        {
            ErrorMsgId = errorMsgId;
        }

        public HwErrorMsgId ErrorMsgId { get; private set; }
    }
}
