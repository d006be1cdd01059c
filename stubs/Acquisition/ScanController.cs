using System;
using System.Collections.Generic;
using Alsaren.Acq;
using Alsaren.DataManager.Infrastructure;
using Alsaren.Enums;

namespace Alsaren.Models.Base.DataAcq
{
    /// <summary>
    /// Stands in for the acquisition hardware's controller (the front end that scans, the
    /// scanners of each scan type), which is not in the sources. No hardware is driven: the
    /// parameters the modes download are kept and read back per object, live scanning is a
    /// state that stoppers hold off while they last, and no frame and no hardware error ever
    /// comes. It is compiled into the workstation (it implements its IScanController, and the
    /// about page casts the probe manager's controller to it).
    /// </summary>
    public class ScanController : IScanController
    {
        private readonly object _locker = new object();
        private readonly Dictionary<KeyValuePair<RecordParams, object>, object> _parameters = new Dictionary<KeyValuePair<RecordParams, object>, object>();
        private int _stoppers;
        private bool _start;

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
        /// Every mode the workstation defines is scanned by the (absent) hardware alike.
        /// </summary>
        public bool SupportMode(string modeName, out bool defined)
        {
            defined = !string.IsNullOrEmpty(modeName);
            return defined;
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
