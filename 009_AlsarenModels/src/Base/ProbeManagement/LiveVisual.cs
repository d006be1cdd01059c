using System;
using System.Globalization;
using System.Linq;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.CustomEventArgs;
using Alsaren.Infrastructure.Interfaces;
using Alsaren.Mode.Interfaces.ProbeAndApplications;
using Alsaren.Models.Adorners.CenterLines;
using Alsaren.Models.Adorners.Rois;
using Alsaren.Models.Adorners.ScaleBars;
using Alsaren.Models.Adorners.TgcBars;
using Alsaren.Models.Base.Adorners;
using Alsaren.Models.Base.ImageStorage;
using Alsaren.Models.Base.Modes;
using Alsaren.Models.Base.ParamMetas;
using Alsaren.Models.Base.Parameters;
using Alsaren.Models.Base.Utilities;
using Alsaren.Models.Base.VisualAreas;
using Alsaren.Models.Base.Visuals;
using Alsaren.Models.SpecificImpl.Probes;

namespace Alsaren.Models.Base
{
    /// <summary>
    /// Written from its callers: the live visual of the scan image. It scans with the probe of
    /// the active slot and is live or frozen; the acquisition engine that fills it with frames is
    /// a stand-in here, so it has no frame. Its modes are the product's the acquisition scans with
    /// the probe, made for the probe's application, and it switches them (a mode shown takes the
    /// place of the working one of its kind). Its areas carry their overlays (scale bars, TGC bar,
    /// centre line, ROI). Its functions come from the function factory. It scans for the exam it is
    /// given (IExamExecutor): StartScan as it goes live, ScanBlocked when going live is refused.
    /// </summary>
    public class LiveVisual : VisualBase, ILiveVisual, IModeVisibleTransition, IExamExecutor
    {
        private bool _freezed = true;
        private BaseState _lockLevel;
        private int _suppressed;
        private readonly TgcBar _tgcBar = new TgcBar();

        public LiveVisual(IProbeManager probeManager, IFunctionFactory functionFactory)
            : base(probeManager)
        {
            _state = VisualStates.FreezedSingle;
            foreach (var function in functionFactory.CreateMandatoryFunctions(this).Concat(functionFactory.CreateFunctions(this)))
            {
                SupportedFunctions.Add(function);
            }
            functionFactory.InitializeFunctions(this);
            TGC = new StringParameter(new StringMeta("TGC")) { Name = "TGC" };
            TGC.ValueChanged += (s, e) => UpdateTgcBar();
            PrimaryTissueArea.AddSychroAdorners(new ISychroAdorner[] { new TissueScaleBar(), _tgcBar, new CenterLine() });
            PrimaryTissueArea.TimeMotionArea.AddSychroAdorners(new ISychroAdorner[] { new TimeMotionTissueScaleBar(), new TimeMotionTimeScaleBar() });
            foreach (var area in VisualAreas)
            {
                area.IsVisibleChanged += (s, e) => UpdateOverlays();
            }
            SupportedFunctions["CenterLine"].StateChanged += (s, e) => UpdateOverlays();
            SupportedFunctions["TgcBarFunction"].StateChanged += (s, e) => UpdateOverlays();
        }

        public event EventHandler<NotifyEventArgs<IMode>> PreModeVisible;

        public event EventHandler FreezeStateLockChanged;
        public event EventHandler FreezedChanged;
        public event EventHandler<CancelNotifyEventArgs<bool>> PreNotifyIsFreezeChanging;
        public event EventHandler<FreezingEventArgs> UnFreezing;
        public event EventHandler ProbeSet;
        public event EventHandler<NotifyEventArgs<BaseState>> PreStateChanging;
        public event EventHandler<NotifyEventArgs<BaseState>> StateChanging;
        public event EventHandler FEControllerStateChanged;
        public event EventHandler StartScan;
        public event EventHandler<ScanBlockedEventArgs> ScanBlocked;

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
                        OnScanBlocked();
                        return;
                    }
                }
                _freezed = value;
                ForceChangeState(value ? VisualStates.FreezedCine : VisualStates.Live);
                if (!value)
                {
                    var startScan = StartScan;
                    if (startScan != null) startScan(this, EventArgs.Empty);
                }
                var handler = FreezedChanged;
                if (handler != null) handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// The exam the visual scans for.
        /// </summary>
        public void SetCurrentExam(IExamInfo exam)
        {
            ExamInfo = exam;
        }

        private void OnScanBlocked()
        {
            var handler = ScanBlocked;
            if (handler != null) handler(this, new ScanBlockedEventArgs());
        }

        /// <summary>
        /// The gains of the TGC slots, as the keyboard's sliders give them; the TGC bar shows them.
        /// </summary>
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
        /// Scans with the probe of the active slot, with the modes of its application; with none
        /// the visual freezes.
        /// </summary>
        public void SetLiveProbe()
        {
            var probe = Manager.ActiveVisualProbe;
            if (probe == null)
            {
                Freezed = true;
            }
            SetProbe(probe);
            var flowArea = PrimaryTissueArea.FlowArea;
            flowArea.RemoveSychroAdorners(((IVisualArea)flowArea).Accessories.OfType<global::Alsaren.Models.Adorners.Rois.Roi>().ToList());
            if (probe != null)
            {
                flowArea.AddSychroAdorner(probe is LinearProbe ? (ISychroAdorner)new LinearRoi() : new ConvexRoi());
                LoadModes();
            }
            UpdateOverlays();
            var handler = ProbeSet;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        /// <summary>
        /// The product's modes that the acquisition scans with the probe become the visual's; the
        /// boot-up scan mode of the application's preset (B when it names none) is shown.
        /// </summary>
        private void LoadModes()
        {
            foreach (var meta in Manager.SupportedModes.OfType<ModeMeta>())
            {
                bool defined;
                var mode = Manager.ScannController.SupportMode(meta.Name, out defined) ? ModeMeta.CreateMode(meta, this) : null;
                if (mode != null)
                {
                    ((IVisibleSource)mode).Subscribe(this);
                    AvailableModes.Add(mode);
                }
            }
            var parameters = ServiceManager.Instance.GetService<IParametersService>();
            var bootup = parameters != null && Probe.Application != null ? parameters.GetPresetBootupScanMode(Probe, Probe.Application) : null;
            BootupScanMode = string.IsNullOrEmpty(bootup) ? SystemBootupScanModes.B : SystemBootupScanModes.GetBootupScanMode(bootup);
            var working = AvailableModes.FirstOrDefault(x => x.Name == BootupScanMode.ModeName) ?? AvailableModes.FirstOrDefault(x => x is ITissue);
            if (working != null)
            {
                working.Visible = true;
            }
        }

        /// <summary>
        /// A mode shown takes the place of the working mode of its kind (tissue, flow, time-motion)
        /// unless switches are suppressed; a mode hidden leaves the working modes.
        /// </summary>
        public void HandleModeVisible(IMode source, bool visible)
        {
            var handler = PreModeVisible;
            if (handler != null) handler(this, new NotifyEventArgs<IMode>(source));
            if (visible && _suppressed == 0)
            {
                foreach (var replaced in WorkingModes.Where(x => x != source && Kind(x) != null && Kind(x) == Kind(source)).ToList())
                {
                    replaced.Visible = false;
                }
            }
            ((IVisibleSource)source).ForceVisible(visible);
            if (visible && !WorkingModes.Contains(source))
            {
                WorkingModes.Add(source);
            }
            else if (!visible)
            {
                WorkingModes.Remove(source);
            }
        }

        public IDisposable Suppress()
        {
            _suppressed++;
            return new Suppression(this);
        }

        private static Type Kind(IMode mode)
        {
            return mode is ITissue ? typeof(ITissue) : mode is IFlow ? typeof(IFlow) : mode is ITimeMotion ? typeof(ITimeMotion) : null;
        }

        /// <summary>
        /// An area's overlays show while it has a mode; the centre line while its function is on,
        /// the TGC bar as its function decides.
        /// </summary>
        private void UpdateOverlays()
        {
            var centerLine = (CenterLineFunction)SupportedFunctions["CenterLine"];
            var tgcBar = (TgcBarFunction)SupportedFunctions["TgcBarFunction"];
            foreach (var area in VisualAreas)
            {
                foreach (var overlay in area.Accessories.OfType<SychroAdorner>())
                {
                    overlay.IsVisible = area.IsVisible && (overlay is CenterLine ? centerLine.Visible : overlay is TgcBar ? tgcBar.Visible : true);
                }
            }
        }

        /// <summary>
        /// The TGC bar takes the new gains, and is shown while the system setting
        /// TgcBarShownOnLiveVisualTemporally is on (its function decides for the layout).
        /// </summary>
        private void UpdateTgcBar()
        {
            _tgcBar.SetValues(TokenHelper.FromString(TGC.Value, new[] { ",", " " }).Select(x => double.Parse(x, CultureInfo.InvariantCulture)));
            var settings = ServiceManager.Instance.GetService<ISystemSettingValues>();
            if (settings != null && settings.GetParameterValue("TgcBarShownOnLiveVisualTemporally", false))
            {
                ((TgcBarFunction)SupportedFunctions["TgcBarFunction"]).DecideTgcBarVisibility(true);
            }
        }

        private sealed class Suppression : IDisposable
        {
            private LiveVisual _visual;

            public Suppression(LiveVisual visual)
            {
                _visual = visual;
            }

            public void Dispose()
            {
                if (_visual != null)
                {
                    _visual._suppressed--;
                    _visual = null;
                }
            }
        }
    }
}
