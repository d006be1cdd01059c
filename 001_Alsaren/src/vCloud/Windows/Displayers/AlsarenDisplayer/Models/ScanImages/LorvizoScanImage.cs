/*
 * Holds the replay visuals shown in the display areas of a stored-image viewer and tracks which
 * one is active. Initialize builds an RdReplayVisualPool, which creates one visual per
 * ReferenceAreaEnum value and subscribes OnVisualActiveChanged to each. It then pops visuals into
 * CurrentVisuals for areas A to D. CurrentVisuals is given UpdateVisualPool as its change
 * callback, which hands outgoing visuals back to the pool and marks incoming ones in use.
 * Activation flows from a visual's Active flag through OnVisualActiveChanged into ActiveVisual,
 * which deactivates the previous visual. Many workstation members of IScanImage here are empty or
 * throw NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Alsaren.DataManager.Infrastructure.Interfaces;
using vCloud.Windows.Displayers.AlsarenDisplayer.Models.Visuals;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Enums;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Modes;
using Alsaren.Models.Base.Utilities;
using Alsaren.Models.Base.Visuals;
using System.Linq;
using Alsaren.Infrastructure.DataTypes;
using Alsaren.Models.Base.VisualAreas;
using Alsaren.Enums;
using Alsaren.Infrastructure.CustomEventArgs;
using Alsaren.Models.Base.ImageStorage;
using System.Windows.Threading;

namespace vCloud.Windows.Displayers.AlsarenDisplayer.Models.ScanImages
{
    public partial class LorvizoScanImage : IScanImage, IDisposable
    {
        /// <summary>
        /// Passed to every replay visual the pool creates through CreateReplayVisual.
        /// </summary>
        private readonly IProbeManager _probeManager;
        /// <summary>
        /// Backing field for ActiveImageArea; it starts at the enum's default value.
        /// </summary>
        private ReferenceAreaEnum _activeImageArea;
        private IVisual _activeVisual;
        private IntSize _size;

        /// <summary>
        /// Null until Initialize runs. UpdateVisualPool uses it, so visuals must not be placed in
        /// CurrentVisuals before then.
        /// </summary>
        protected RdReplayVisualPool ReplayVisuals { get; private set; }

        #region IDisposable
        /// <summary>
        /// Only the adorner list is cleared here.
        /// </summary>
        public void Dispose()
        {
            Adorners.Clear();
        }
        #endregion

        #region Events

        #region Notify Changed
        #region Initializing
        public event EventHandler Initializing;
        /// <summary>
        /// Each raiser copies the delegate to a local before invoking it, so a handler removed
        /// between the check and the call does not cause a null invoke.
        /// </summary>
        protected virtual void OnInitializing()
        {
            EventHandler handler = Initializing;
            handler?.Invoke(this, EventArgs.Empty);
        }
        #endregion
        #region ActiveImageAreaChanged
        public event EventHandler ActiveImageAreaChanged;
        #endregion
        #region ImageAreaContentChanged
        public event EventHandler<CollectionChangedArgs<ReferenceAreaEnum>> ImageAreaContentChanged;
        #endregion
        #region ActiveVisualActiveModeChanged
        public event EventHandler ActiveVisualActiveModeChanged;
        protected virtual void OnActiveVisualActiveModeChanged()
        {
            EventHandler handler = ActiveVisualActiveModeChanged;
            handler?.Invoke(this, EventArgs.Empty);
        }
        #endregion
        #region ActiveVisualChanged
        public event EventHandler ActiveVisualChanged;
        #endregion
        #region ActiveVisualStateChanged
        public event EventHandler ActiveVisualStateChanged;
        protected virtual void OnActiveVisualStateChanged()
        {
            EventHandler handler = ActiveVisualStateChanged;
            handler?.Invoke(this, EventArgs.Empty);
        }
        #endregion
        #region ActiveVisualWorkingModesChanged
        public event EventHandler<CollectionChangedArgs<IMode>> ActiveVisualWorkingModesChanged;
        protected virtual void OnActiveVisualWorkingModesChanged(CollectionChangedArgs<IMode> e)
        {
            var handler = ActiveVisualWorkingModesChanged;
            handler?.Invoke(this, e);
        }
        #endregion
        #region ActiveVisualDisplayModeChanged
        public event EventHandler ActiveVisualDisplayModeChanged;
        protected virtual void OnActiveVisualDisplayModeChanged()
        {
            EventHandler handler = ActiveVisualDisplayModeChanged;
            handler?.Invoke(this, EventArgs.Empty);
        }
        #endregion
        #region ActiveVisualProbeApplicationChanged
        public event EventHandler ActiveVisualProbeApplicationChanged;
        protected virtual void OnActiveVisualProbeApplicationChanged()
        {
            EventHandler handler = ActiveVisualProbeApplicationChanged;
            handler?.Invoke(this, EventArgs.Empty);
        }
        #endregion
        #region DisplayFormatChanging
        /// <summary>
        /// Handlers can set Cancel on the args. The raiser below passes the caller's own args
        /// object, so the caller can read Cancel after it returns.
        /// </summary>
        public event CancelEventHandler DisplayFormatChanging;
        protected virtual void OnDisplayFormatChangingChanged(CancelEventArgs args)
        {
            var handler = DisplayFormatChanging;
            handler?.Invoke(this, args);
        }
        #endregion
        #region PreDisplayFormatChange
        public event EventHandler<NotifyEventArgs<DisplayFormateChangeArgs>> PreDisplayFormatChange;
        protected virtual void OnPreDisplayFormatChangeChanged(NotifyEventArgs<DisplayFormateChangeArgs> e)
        {
            var handler = PreDisplayFormatChange;
            handler?.Invoke(this, e);
        }
        #endregion
        #region DisplayFormatChanged
        public event EventHandler DisplayFormatChanged;
        protected virtual void OnDisplayFormatChanged()
        {
            var handler = DisplayFormatChanged;
            handler?.Invoke(this, EventArgs.Empty);
        }
        #endregion
        #region SizeChanged
        public event EventHandler SizeChanged;
        #endregion
        #endregion Notify Changed

        #endregion Events

        #region Properties

        /// <summary>
        /// Gets a IScanImageContentGuard instance.
        /// </summary>
        public IScanImageContentGuard ContentGuard { get; private set; }

        /// <summary>
        /// Gets a ILayoutSchema instance.
        /// </summary>
        public ILayoutSchema LayoutSchema { get; private set; }

        /// <summary>
        /// Gets and sets a ReferenceAreaEnum instance that represents the active image area.
        /// </summary>
        public ReferenceAreaEnum ActiveImageArea
        {
            get => _activeImageArea;
            set
            {
                // Setting the area that is already active does nothing, so reselecting it does not
                // refresh the display.
                if (_activeImageArea != value)
                {
                    _activeImageArea = value;
                    // Looking up the visual requires Initialize to have filled the new area.
                    // UpdateDisplay either refreshes an already-active visual or activates it, and
                    // ActiveImageAreaChanged is raised only after that step.
                    UpdateDisplay(CurrentVisuals[value], true);
                    EventHandler handler = ActiveImageAreaChanged;
                    handler?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Gets and sets a IVisual instance that represents the active visual.
        /// </summary>
        public IVisual ActiveVisual
        {
            get => _activeVisual;
            private set
            {
                if (_activeVisual != value)
                {
                    if (_activeVisual != null)
                    {
                        // The old visual is deactivated while the field still points at it. If its
                        // ActiveChanged reaches OnVisualActiveChanged, that handler ignores it
                        // because the visual is no longer active.
                        _activeVisual.Active = false;
                    }
                    // The field is updated before the new visual's Active flag is set. If that
                    // raises ActiveChanged and OnVisualActiveChanged assigns the same visual back,
                    // the equality check above stops the reentry and no second event is raised.
                    _activeVisual = value;
                    if (_activeVisual != null && !_activeVisual.Active)
                    {
                        _activeVisual.Active = true;
                    }
                    TriggerActiveVisualChanged();
                }
            }
        }

        /// <summary>
        /// Gets and sets a MultiDisplayFormatEnum instance that represents the display format.
        /// </summary>
        public MultiDisplayFormatEnum DisplayFormat { get; private set; }

        /// <summary>
        /// Gets a boolean indicating whether there is any visual moving.
        /// </summary>
        public bool AllVisualMoving { get; private set; }

        /// <summary>
        /// Gets a ILiveVisual instancethat represents the live mode visual.
        /// </summary>
        public ILiveVisual LiveVisual { get; private set; }

        /// <summary>
        /// Gets and sets an Int32Size instance that represents the size.
        /// </summary>
        public IntSize Size
        {
            get => _size;
            set
            {
                // Only a real change raises SizeChanged.
                if (_size != value)
                {
                    _size = value;
                    SizeChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Gets a ISpecialReplayVisualGetter instance that attempts to get a ISpecialReplayVisual when the replay visual is needed.
        /// </summary>
        public ISpecialReplayVisualGetter SpecialReplayVisualGetter { get; private set; }

        #endregion Properties

        public event EventHandler ActiveChanged;
        private Boolean _active;
        /// <summary>
        /// Gets and sets a boolean value indicating whether this scan image is active.
        /// </summary>
        /// <remarks>
        /// When set to true (active) and no visual is active, the visual of the single
        /// area is activated. When set to false (inactive), the cine player of the active
        /// visual is paused and the active visual is deactivated.
        /// </remarks>
        public Boolean Active
        {
            get { return _active; }
            set
            {
                if (_active != value)
                {
                    // Deactivation pauses the cine player first, then clears the visual's Active
                    // flag. The cast assumes every active visual's CinePlayer is a
                    // LorvizoCinePlayer.
                    if (!value && ActiveVisual != null)
                    {
                        // 去活需先暂停Cine
                        ((LorvizoCinePlayer)ActiveVisual.CinePlayer).AutoPause();
                        // ActiveVisual is not reassigned here, and OnVisualActiveChanged does not
                        // clear it for a visual that turns inactive, so it still refers to this
                        // visual afterwards.
                        ActiveVisual.Active = false;
                    }

                    _active = value;

                    if (_active && (ActiveVisual == null))
                    {
                        // Runs only when no visual has been active yet or a null sender cleared
                        // ActiveVisual. It depends on Initialize having filled area A.
                        // ActiveVisual is set only if the visual reports the change back through
                        // OnVisualActiveChanged.
                        CurrentVisuals[ReferenceAreaEnum.A].Active = true;
                    }
                    OnActiveChanged();
                }
            }
        }

        /// <summary>
        /// Initializes a new instance of LorvizoScanImage.
        /// </summary>
        /// <param name="probeManager">The IProbeManager instance to initialize.</param>
        public LorvizoScanImage(IProbeManager probeManager)
        {
            _probeManager = probeManager;
            // This first assignment raises SizeChanged before anything can have subscribed.
            Size = new IntSize(1920, 1080);
            SpecialReplayVisualGetter = new SpecialReplayVisualGetter();
            LayoutSchema = new LorvizoLayoutSchema(this);
            ContentGuard = new RdScanImageContentGuard(this);
            // UpdateVisualPool is the dictionary's change callback and receives the area with the
            // old and new visual. The pool it uses does not exist until Initialize runs.
            CurrentVisuals = new NotificationDictionary<ReferenceAreaEnum, IVisual>(UpdateVisualPool);
            // Adorner list changes are forwarded to AdornerCollectionChanged through
            // OnAdornerCollectionChanged.
            Adorners = new NotificationList<IAdorner>(OnAdornerCollectionChanged, 4);
        }

        #region Methods

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        public void Initialize()
        {
            // Creating the pool builds one replay visual per ReferenceAreaEnum value, each tagged
            // with its area and already wired to OnVisualActiveChanged.
            ReplayVisuals = CreateReplayVisualPool(this);
            // Each Pop prefers the free visual tagged for that area, so areas A to D get their own
            // visuals unless the special getter supplies one. The cast requires the popped object
            // to also be an IVisual. Storing it hands it to UpdateVisualPool, which re-tags the
            // area and finds the visual already marked in use.
            CurrentVisuals[ReferenceAreaEnum.A] = (IVisual)ReplayVisuals.Pop(ReferenceAreaEnum.A);
            CurrentVisuals[ReferenceAreaEnum.B] = (IVisual)ReplayVisuals.Pop(ReferenceAreaEnum.B);
            CurrentVisuals[ReferenceAreaEnum.C] = (IVisual)ReplayVisuals.Pop(ReferenceAreaEnum.C);
            CurrentVisuals[ReferenceAreaEnum.D] = (IVisual)ReplayVisuals.Pop(ReferenceAreaEnum.D);
        }

        public void ResetToLive()
        {

        }

        /// <summary>
        /// Gets the current visual dictionary.
        /// </summary>
        public NotificationDictionary<ReferenceAreaEnum, IVisual> CurrentVisuals { get; private set; }

        public IProcessManager CreateProcessManager()
        {
            return new LorvizoProcessManager();
        }

        /// <summary>
        /// The pool constructor calls this once per area, and every visual gets the same probe
        /// manager.
        /// </summary>
        public IReplayVisual CreateReplayVisual()
        {
            return new LorvizoReplayVisual(_probeManager);
        }

        /// <summary>
        /// Subscribed to every pooled visual's ActiveChanged. A null sender clears ActiveVisual. A
        /// visual that turns active becomes ActiveVisual, which deactivates the previous one. A
        /// visual that turns inactive is ignored, so ActiveVisual is never cleared that way.
        /// </summary>
        public void OnVisualActiveChanged(Object sender, EventArgs e)
        {
            if (sender == null)
            {
                ActiveVisual = null;
                return;
            }

            // The cast requires every non-null sender to be an IVisual.
            var visual = (IVisual)sender;
            if (visual.Active)
            {
                ActiveVisual = visual;
            }
        }

        /// <summary>
        /// Triggers the ImageAreaContentChanged event.
        /// </summary>
        /// <param name="removed">An IList of removed instance of the ReferenceAreaEnum.</param>
        /// <param name="added">An IList of added instance of the ReferenceAreaEnum.</param>
        public void RaiseScanImageContentChanged(IList<ReferenceAreaEnum> removed, IList<ReferenceAreaEnum> added)
        {
            var handler = ImageAreaContentChanged;
            // The removed and added lists are passed into the event args as given.
            handler?.Invoke(this, new CollectionChangedArgs<ReferenceAreaEnum>(removed, added));
        }

        public bool AreReplayImagesFromMultiPatients()
        {
            return false;
        }

        #endregion Methods

        public bool MovingAdorners { get; }

        #region Members of the workstation's scan image that a viewer of stored images has no use for
        public event EventHandler<NotifyEventArgs<IReadableList<IVisual>>> PostProcessingFailed;

        /// <summary>
        /// Captures Dispatcher.CurrentDispatcher at construction, so it belongs to the thread that
        /// created this instance; WPF creates a dispatcher for that thread if it had none.
        /// </summary>
        public IDispatcher Dispatcher { get; } = new WpfDispatcher(System.Windows.Threading.Dispatcher.CurrentDispatcher);

        public void FreezeAllVisual()
        {
        }

        /// <summary>
        /// Replay and display-format operations in this region throw NotSupportedException, and the
        /// void housekeeping members do nothing, so callers cannot rely on any of them here.
        /// </summary>
        public void ReplaySingleImageFromData(IExamInfo exam, IStoreRecordData recordData)
        {
            throw new NotSupportedException();
        }

        public ReferenceAreaEnum ReplayClipImages(IExamInfo exam, string imageId, IEnumerable<ReplayFileInfo> replayFiles,
            MultiDisplayFormatEnum replayDisplayFormat, ReferenceAreaEnum replayActiveImageAera,
            bool forceChangeDisplayFormat = false, bool forceUseReplayActiveArea = false)
        {
            throw new NotSupportedException();
        }

        public void CopyClipImagesToMultiDisplay(IExamInfo exam, string imageId, IEnumerable<ReplayFileInfo> replayFiles, ReferenceAreaEnum replayActiveImageArea)
        {
            throw new NotSupportedException();
        }

        public void UpdateMultiDisplayFormat(MultiDisplayFormatEnum displayFormat, ReferenceAreaEnum activeArea = ReferenceAreaEnum.A,
            bool launchedByEndUser = false, bool needCopy = true, bool isCompare = false)
        {
            throw new NotSupportedException();
        }

        public bool ReplayImagesFirstImageRendered()
        {
            throw new NotSupportedException();
        }

        public IReadableList<IVisual> GetPossibleExtendVisuals(IVisual visual)
        {
            throw new NotSupportedException();
        }

        public double GetReplayFrameRateStrategy(IProcessManager pm)
        {
            throw new NotSupportedException();
        }

        public void ClearVisualCache()
        {
        }

        public IDisposable CacheVisualCineTime()
        {
            throw new NotSupportedException();
        }

        public void VisualRendered(IVisual visual)
        {
        }
        #endregion

        #region IAdornerOwner
        public event EventHandler<CollectionChangedArgs<IAdorner>> AdornerCollectionChanged;
        public NotificationList<IAdorner> Adorners { get; private set; }
        #endregion

        #region IPrivateAdornerOwner

        /// <summary>
        /// Re-raises the change with this scan image as sender, whatever sender the list passed.
        /// </summary>
        protected void OnAdornerCollectionChanged(Object sender, CollectionChangedArgs<IAdorner> e)
        {
            var handler = AdornerCollectionChanged;
            handler?.Invoke(this, e);
        }

        #endregion

        private void OnActiveChanged()
        {
            ActiveChanged?.Invoke(this, EventArgs.Empty);
        }


        #region Private Methods
        /// <summary>
        /// Virtual so a subclass can supply its own pool. In this class it is called only from
        /// Initialize.
        /// </summary>
        protected virtual RdReplayVisualPool CreateReplayVisualPool(IScanImage scanImage)
        {
            return new RdReplayVisualPool(scanImage);
        }

        /// <summary>
        /// If the visual's Active flag already equals active, the visual re-uploads its state and
        /// either becomes ActiveVisual or, when it already is, re-raises ActiveVisualChanged so
        /// listeners refresh. Otherwise only the flag is set, and ActiveVisual follows only through
        /// OnVisualActiveChanged. Example: switching from area A to an inactive B sets B.Active to
        /// true; if B reports that change, ActiveVisual becomes B and A is deactivated.
        /// </summary>
        private void UpdateDisplay(IVisual visual, Boolean active)
        {
            if (visual.Active == active)
            {
                visual.UploadState();
                if (ActiveVisual != visual)
                {
                    ActiveVisual = visual;
                }
                else
                {
                    TriggerActiveVisualChanged();
                }
            }
            else
            {
                visual.Active = active;
            }
        }

        /// <summary>
        /// Keeps the pool's bookkeeping in step with CurrentVisuals. The outgoing visual is offered
        /// back to the pool, which reclaims it only if no area still shows it. The incoming one is
        /// tagged with its area and must belong to the pool, or EnsureInUsing throws. Visuals that
        /// are not replay visuals skip the pool.
        /// </summary>
        private void UpdateVisualPool(ReferenceAreaEnum area, IVisual oldVisual, IVisual newVisual)
        {
            if (oldVisual != null)
            {
                var rvisual = oldVisual as IReplayVisual;
                if (rvisual != null)
                {
                    ReplayVisuals.Collect(rvisual);
                }
            }
            if (newVisual != null)
            {
                newVisual.AreaIndicator = area;
                var rvisual = newVisual as IReplayVisual;
                if (rvisual != null)
                {
                    ReplayVisuals.EnsureInUsing(rvisual);
                }
            }
        }

        private void TriggerActiveVisualChanged()
        {
            var handler = ActiveVisualChanged;
            handler?.Invoke(this, EventArgs.Empty);
        }
        #endregion

        #region RdReplayVisualPool

        #region Constructors / Finalizer
        /// <summary>
        /// Owns a fixed set of replay visuals, one per ReferenceAreaEnum value, and records which
        /// ones are handed out. Special replay visuals from SpecialReplayVisualGetter bypass the
        /// pool: Pop returns them without tracking them, and Collect releases them.
        /// </summary>
        public class RdReplayVisualPool : IDisposable
        {
            /// <summary>
            /// True means the visual is in use and false means it is free. The keys never change
            /// after construction.
            /// </summary>
            private readonly Dictionary<IReplayVisual, bool> _pool;
            private readonly IScanImage _scanImage;
            private bool _disposed;

            public RdReplayVisualPool(IScanImage scanImage)
            {
                _scanImage = scanImage;
                _pool = new Dictionary<IReplayVisual, bool>();
                // Enumerating the enum values fixes the pool size at one visual per defined area,
                // each tagged so Pop can match by area.
                foreach (ReferenceAreaEnum area in Enum.GetValues(typeof(ReferenceAreaEnum)))
                {
                    IReplayVisual visual = scanImage.CreateReplayVisual();
                    visual.AreaIndicator = area;
                    visual.ActiveChanged += scanImage.OnVisualActiveChanged;
                    _pool[visual] = false;
                }
            }
            #endregion

            #region Methods
            /// <summary>
            /// Marks a pooled visual as in use. A special visual is ignored, and a visual this pool
            /// did not create throws InvalidOperationException. Repeated calls change nothing
            /// further.
            /// </summary>
            public void EnsureInUsing(IReplayVisual visual)
            {
                if (visual is ISpecialReplayVisual)
                {
                    return;
                }

                Boolean value;
                if (!_pool.TryGetValue(visual, out value))
                {
                    throw new InvalidOperationException("Invalid replay visual.");
                }

                if (!value)
                {
                    _pool[visual] = true;
                }
            }

            public virtual IReplayVisual Pop(ReferenceAreaEnum desiredArea)
            {
                // A special visual from the getter takes precedence over the pool on every call.
                // It is wired to OnVisualActiveChanged here because it was not wired at pool
                // construction.
                if (_scanImage.SpecialReplayVisualGetter.GetReplayVisual() is ISpecialReplayVisual specialReplayVisual)
                {
                    specialReplayVisual.ActiveChanged += _scanImage.OnVisualActiveChanged;
                    return specialReplayVisual;
                }

                var candidates = _pool.Where(pair => !pair.Value).Select(pair => pair.Key).ToList();
                // Prefers a free visual already tagged for the desired area, otherwise the first
                // free one found. Example: if area A's visual is in use, Pop(A) returns another
                // free visual, whose tag UpdateVisualPool later overwrites. With no free visual,
                // candidates[0] throws ArgumentOutOfRangeException.
                var visual = candidates.Find(v => v.AreaIndicator == desiredArea) ?? candidates[0];
                _pool[visual] = true;
                return visual;
            }

            /// <summary>
            /// Returns true when the visual was released or reclaimed, and false when some area
            /// still shows it, so it stays in use.
            /// </summary>
            public virtual Boolean Collect(IReplayVisual visual)
            {
                if (visual is ISpecialReplayVisual specialReplayOutput)
                {
                    // Unsubscribes before Release so the released visual can no longer change
                    // ActiveVisual.
                    specialReplayOutput.ActiveChanged -= _scanImage.OnVisualActiveChanged;
                    specialReplayOutput.Release();
                    return true;
                }

                // A visual still present in CurrentVisuals, for example in another area, stays in
                // use.
                if (!_scanImage.CurrentVisuals.Values.Contains(visual))
                {
                    Boolean value;
                    // Collecting a visual this pool did not create, or one that is already free,
                    // throws.
                    if (!_pool.TryGetValue(visual, out value) || !value)
                    {
                        throw new InvalidOperationException("Invalid replay visual collected.");
                    }

                    // The visual is reset before it is marked free: body pattern cleared, cine
                    // paused and visual deactivated, and after the flag is cleared each visual
                    // area is released.
                    visual.BodyPattern = null;
                    if (visual.CinePlayer != null)
                    {
                        visual.CinePlayer.Pause();
                    }

                    visual.Active = false;
                    _pool[visual] = false;
                    foreach(IVisualArea area in visual.VisualAreas)
                    {
                        area.Release();
                    }
                    return true;
                }

                return false;
            }

            public void Dispose()
            {
                if (!_disposed)
                {
                    _disposed = true;
                }
                // Disposes every pooled visual that implements IDisposable. Special visuals are
                // never held by the pool, so they are not included.
                foreach(IReplayVisual vs in _pool.Keys)
                {
                    IDisposable ds = vs as IDisposable;
                    ds?.Dispose();
                }
            }
            #endregion
        }


        #endregion

    }
}
