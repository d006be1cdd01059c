using System;
using System.Linq;
using Alsaren.Infrastructure.CustomEventArgs;
using Alsaren.Models.Base.Parameters;
using Alsaren.Models.Base.Visuals;

namespace Alsaren.Models.Base
{
    /// <summary>
    /// Written from its callers: the live visual of the scan image. It scans with the probe of
    /// the active slot and is live or frozen; the acquisition engine that fills it with frames is
    /// a stand-in here, so it has no modes and no frame. Its functions come from the function factory.
    /// </summary>
    public class LiveVisual : VisualBase, ILiveVisual
    {
        private bool _freezed = true;
        private BaseState _lockLevel;

        public LiveVisual(IProbeManager probeManager, IFunctionFactory functionFactory)
            : base(probeManager)
        {
            _state = VisualStates.FreezedSingle;
            foreach (var function in functionFactory.CreateMandatoryFunctions(this).Concat(functionFactory.CreateFunctions(this)))
            {
                SupportedFunctions.Add(function);
            }
            functionFactory.InitializeFunctions(this);
        }

        public event EventHandler FreezeStateLockChanged;
        public event EventHandler FreezedChanged;
        public event EventHandler<CancelNotifyEventArgs<bool>> PreNotifyIsFreezeChanging;
        public event EventHandler<FreezingEventArgs> UnFreezing;
        public event EventHandler ProbeSet;
        public event EventHandler<NotifyEventArgs<BaseState>> PreStateChanging;
        public event EventHandler<NotifyEventArgs<BaseState>> StateChanging;
        public event EventHandler FEControllerStateChanged;

        public bool IQbfEnable { get; set; }

        /// <summary>
        /// Frozen or live. A handler of PreNotifyIsFreezeChanging (or, when unfreezing, of
        /// UnFreezing) may cancel the change; a visual without a probe stays frozen, and a locked
        /// freeze state does not change.
        /// </summary>
        public bool Freezed
        {
            get { return _freezed; }
            set
            {
                if (_freezed == value || IsLockFreezeState)
                {
                    return;
                }
                var pre = new CancelNotifyEventArgs<bool>(value);
                var preHandler = PreNotifyIsFreezeChanging;
                if (preHandler != null) preHandler(this, pre);
                if (pre.Cancel)
                {
                    return;
                }
                if (!value)
                {
                    var slot = Manager.ActiveSlot;
                    var unfreezing = new FreezingEventArgs
                    {
                        IsActiveSlotEmpty = slot == null || slot.IsEmpty,
                        ActiveSlotId = slot != null ? slot.ConnectionId : -1
                    };
                    var unfreezingHandler = UnFreezing;
                    if (unfreezingHandler != null) unfreezingHandler(this, unfreezing);
                    if (unfreezing.Cancel || Probe == null)
                    {
                        return;
                    }
                }
                _freezed = value;
                ForceChangeState(value ? VisualStates.FreezedCine : VisualStates.Live);
                var handler = FreezedChanged;
                if (handler != null) handler(this, EventArgs.Empty);
            }
        }

        public StringParameter TGC { get; private set; }

        public SystemBootupScanMode BootupScanMode { get; set; }

        public bool Hormed { get; set; }

        public bool Moving { get; set; }

        public bool FlowRoiQuickMove { get; set; }

        public bool IsLockFreezeState
        {
            get { return _lockLevel != null; }
        }

        /// <summary>
        /// Locks the freeze state at the level given, or unlocks it.
        /// </summary>
        public void TryUpdateLockFreezeState(bool doLock, BaseState level)
        {
            var lockLevel = doLock ? level : null;
            if (!Equals(_lockLevel, lockLevel))
            {
                _lockLevel = lockLevel;
                var handler = FreezeStateLockChanged;
                if (handler != null) handler(this, EventArgs.Empty);
            }
        }

        public void ForceChangeState(BaseState newState)
        {
            ForceChangeState(newState, true);
        }

        protected override void ForceChangeState(BaseState newState, bool flushMemory = true)
        {
            var args = new NotifyEventArgs<BaseState>(newState);
            var pre = PreStateChanging;
            if (pre != null) pre(this, args);
            var changing = StateChanging;
            if (changing != null) changing(this, args);
            _state = newState;
            OnStateChanged();
        }

        /// <summary>
        /// Parameters go to the acquisition at once; the transaction only brackets them.
        /// </summary>
        public IDisposable StartACQParamUploadTransaction()
        {
            return CreateTransaction(true);
        }

        /// <summary>
        /// Scans with the probe of the active slot; with none the visual freezes.
        /// </summary>
        public void SetLiveProbe()
        {
            var probe = Manager.ActiveVisualProbe;
            if (probe == null)
            {
                Freezed = true;
            }
            SetProbe(probe);
            var handler = ProbeSet;
            if (handler != null) handler(this, EventArgs.Empty);
        }
    }
}
