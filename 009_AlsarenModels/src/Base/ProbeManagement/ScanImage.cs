/*
 * Keeps the visual shown in each image area, keyed by reference area, along with the active area
 * and the layout, and forwards the events of whichever visual is active. Initialize builds the
 * layout schema and the live visual and puts it in area A, so LiveVisual is null until Initialize
 * has run. Replaying a clip freezes the live visual, changes the layout if asked, and then, in
 * Replay, makes one replay visual per readable file and stores it in CurrentVisuals. Each write to
 * CurrentVisuals reaches OnCurrentVisualChanged, which moves the WorkingModesChanged subscription
 * to the new active visual. Changing the layout drops every area the new layout has no room for.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Threading;
using Alsaren.DataManager.Infrastructure.Interfaces;
using Alsaren.Enums;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.CustomEventArgs;
using Alsaren.Infrastructure.DataTypes;
using Alsaren.Infrastructure.Enums;
using Alsaren.Models.Base.ImageStorage;
using Alsaren.Models.Base.Modes;
using Alsaren.Models.Base.Utilities;
using Alsaren.Models.Base.Visuals;

namespace Alsaren.Models.Base
{
    /// <summary>
    /// Written from its callers: the scan image, the image area of the main screen. It holds the
    /// visuals of its areas for the layout (one, two or four images), the active area, the live
    /// visual and the adorners. A stored clip replays in replay visuals, one per area; the image
    /// processing engine (process managers, replay of in-memory record data) is not in the
    /// sources: asking for it throws NotSupportedException.
    /// </summary>
    public class ScanImage : IScanImage
    {
        private readonly ProbeManager _probeManager;
        /// <summary>
        /// Backs ContentGuard; it counts nested content transactions and raises TransactionEnd when
        /// the outermost one ends.
        /// </summary>
        private readonly ScanImageContentGuard _contentGuard = new ScanImageContentGuard();
        /// <summary>
        /// Starts at A, the area where Initialize places the live visual.
        /// </summary>
        private ReferenceAreaEnum _activeImageArea = ReferenceAreaEnum.A;
        private IntSize _size;
        /// <summary>
        /// Created on the first read of Dispatcher.
        /// </summary>
        private IDispatcher _dispatcher;

        public ScanImage(ProbeManager probeManager)
        {
            _probeManager = probeManager;
            // Each change to the adorner list is forwarded as AdornerCollectionChanged through
            // OnAdornersChanged.
            Adorners = new NotificationList<IAdorner>(OnAdornersChanged);
            // The dictionary's callback receives the area with its old and new visual;
            // OnCurrentVisualChanged uses it to track the active visual.
            CurrentVisuals = new NotificationDictionary<ReferenceAreaEnum, IVisual>(OnCurrentVisualChanged);
            SpecialReplayVisualGetter = new SpecialReplayVisualGetter();
            DisplayFormat = MultiDisplayFormatEnum.Single;
        }

        public event EventHandler Initializing;
        public event EventHandler ActiveImageAreaChanged;
        public event EventHandler<CollectionChangedArgs<ReferenceAreaEnum>> ImageAreaContentChanged;
        public event EventHandler ActiveVisualActiveModeChanged;
        public event EventHandler ActiveVisualChanged;
        public event EventHandler ActiveVisualStateChanged;
        public event EventHandler<CollectionChangedArgs<IMode>> ActiveVisualWorkingModesChanged;
        public event EventHandler ActiveVisualDisplayModeChanged;
        public event EventHandler ActiveVisualProbeApplicationChanged;
        public event CancelEventHandler DisplayFormatChanging;
        public event EventHandler<NotifyEventArgs<DisplayFormateChangeArgs>> PreDisplayFormatChange;
        public event EventHandler DisplayFormatChanged;
        public event EventHandler<CollectionChangedArgs<IAdorner>> AdornerCollectionChanged;
        public event EventHandler SizeChanged;
        public event EventHandler<NotifyEventArgs<IReadableList<IVisual>>> PostProcessingFailed;

        public bool MovingAdorners
        {
            get { return false; }
        }

        public IScanImageContentGuard ContentGuard
        {
            get { return _contentGuard; }
        }

        /// <summary>
        /// The main (WPF) dispatcher.
        /// </summary>
        public IDispatcher Dispatcher
        {
            get { return _dispatcher ?? (_dispatcher = new WpfDispatcherProvider().Main); }
        }

        /// <summary>
        /// The layout of the screen; the sizes of the areas are the renderer's.
        /// </summary>
        public ILayoutSchema LayoutSchema { get; private set; }

        public ReferenceAreaEnum ActiveImageArea
        {
            get { return _activeImageArea; }
            // Returns early on the same area, so no events repeat. The old visual is read before
            // the field changes because ActiveVisual depends on _activeImageArea.
            set
            {
                if (_activeImageArea == value)
                {
                    return;
                }
                var oldVisual = ActiveVisual;
                _activeImageArea = value;
                IVisual visual;
                // An empty area is not marked active, yet ActiveVisual still falls back to the
                // live visual for it.
                if (CurrentVisuals.TryGetValue(value, out visual) && visual != null)
                {
                    visual.Active = true;
                }
                Raise(ActiveImageAreaChanged);
                // Example: areas A and B both empty, moving A to B gives the live visual both
                // times, so only ActiveImageAreaChanged is raised.
                if (ActiveVisual != oldVisual)
                {
                    OnActiveVisualChanged(oldVisual);
                }
            }
        }

        /// <summary>
        /// The visual of the active area, the live visual when the area shows none.
        /// </summary>
        public IVisual ActiveVisual
        {
            get
            {
                IVisual visual;
                // Example: after a change to Dual, area B holds nothing until a replay fills it,
                // so with B active this returns LiveVisual.
                return CurrentVisuals.TryGetValue(_activeImageArea, out visual) && visual != null ? visual : LiveVisual;
            }
        }

        public MultiDisplayFormatEnum DisplayFormat { get; private set; }

        public NotificationList<IAdorner> Adorners { get; private set; }

        public bool AllVisualMoving
        {
            get { return false; }
        }

        public ILiveVisual LiveVisual { get; private set; }

        public IntSize Size
        {
            get { return _size; }
            set
            {
                // SizeChanged is raised only when the size really differs.
                if (!_size.Equals(value))
                {
                    _size = value;
                    Raise(SizeChanged);
                }
            }
        }

        public ISpecialReplayVisualGetter SpecialReplayVisualGetter { get; private set; }

        public NotificationDictionary<ReferenceAreaEnum, IVisual> CurrentVisuals { get; private set; }

        /// <summary>
        /// Makes the live visual and shows it in the first area.
        /// </summary>
        public void Initialize()
        {
            // Initializing is raised before the layout schema and the live visual exist.
            Raise(Initializing);
            LayoutSchema = new LayoutSchema();
            LayoutSchema.Initialize(this);
            var liveVisual = new LiveVisual(_probeManager, new FunctionFactory());
            LiveVisual = liveVisual;
            // These forwarders pass the live visual as sender, not the scan image.
            liveVisual.ActiveModeChanged += (s, e) => Raise(ActiveVisualActiveModeChanged, s);
            liveVisual.StateChanged += (s, e) => Raise(ActiveVisualStateChanged, s);
            liveVisual.ProbeChanged += (s, e) => Raise(ActiveVisualProbeApplicationChanged, s);
            // This write reaches OnCurrentVisualChanged with no old visual, which becomes
            // LiveVisual. The removal then matches nothing, and the add subscribes the live visual
            // once.
            CurrentVisuals[ReferenceAreaEnum.A] = liveVisual;
        }

        /// <summary>
        /// Back to the live image in a single layout.
        /// </summary>
        public void ResetToLive()
        {
            // The layout goes first: Single removes every area above A, and the change also makes
            // A active. A handler may cancel it, and A is reset to live either way.
            UpdateMultiDisplayFormat(MultiDisplayFormatEnum.Single);
            CurrentVisuals[ReferenceAreaEnum.A] = LiveVisual;
            LiveVisual.Active = true;
        }

        public void FreezeAllVisual()
        {
            // Only the live visual is frozen here; a replay visual starts in the FreezedSingle
            // state from its constructor.
            LiveVisual.Freezed = true;
        }

        public IProcessManager CreateProcessManager()
        {
            // Always throws, so callers must expect NotSupportedException.
            throw new NotSupportedException("The image processing engine is not part of this build.");
        }

        public void ReplaySingleImageFromData(IExamInfo exam, IStoreRecordData recordData)
        {
            // Always throws NotSupportedException, whatever the arguments.
            throw new NotSupportedException("The image replay engine is not part of this build.");
        }

        /// <summary>
        /// The live image freezes and the clip replays in its layout, each file in a replay visual
        /// of its area (a file of no area of the layout, such as a split layout's whole-screen
        /// picture of area -1, in the active area given); the clip's active area is the active one,
        /// and is returned.
        /// </summary>
        public ReferenceAreaEnum ReplayClipImages(IExamInfo exam, string imageId, IEnumerable<ReplayFileInfo> replayFiles,
            MultiDisplayFormatEnum replayDisplayFormat, ReferenceAreaEnum replayActiveImageAera,
            bool forceChangeDisplayFormat = false, bool forceUseReplayActiveArea = false)
        {
            FreezeAllVisual();
            // If a handler cancels the change, DisplayFormat keeps the old layout, and the area
            // count below follows what is really shown.
            UpdateMultiDisplayFormat(replayDisplayFormat, replayActiveImageAera);
            var areas = AreaCount(DisplayFormat);
            // Example: with Dual (2 areas), a file of area C, whose value 2 is not below 2, goes
            // to the given active area instead, as does area -1. Two files landing on one area
            // leave the later one shown.
            Replay(exam, imageId, replayFiles.Select(x => new KeyValuePair<ReferenceAreaEnum, string>(
                x.ReplayImageArea >= ReferenceAreaEnum.A && (int)x.ReplayImageArea < areas ? x.ReplayImageArea : replayActiveImageAera, x.FilePath)));
            // This returns what the layout change made active; after a cancelled change the area
            // is unchanged.
            return ActiveImageArea;
        }

        /// <summary>
        /// The clip's files replay in the current layout, from the area given on.
        /// </summary>
        public void CopyClipImagesToMultiDisplay(IExamInfo exam, string imageId, IEnumerable<ReplayFileInfo> replayFiles, ReferenceAreaEnum replayActiveImageArea)
        {
            FreezeAllVisual();
            var areas = AreaCount(DisplayFormat);
            // Areas wrap around the area count. Example: Quad (4), starting at area 2 with three
            // files, gives areas 2, 3, 0. AreaCount is never zero, so the modulo cannot divide by
            // zero.
            Replay(exam, imageId, replayFiles.Select((x, i) => new KeyValuePair<ReferenceAreaEnum, string>((ReferenceAreaEnum)(((int)replayActiveImageArea + i) % areas), x.FilePath)));
            ActiveImageArea = replayActiveImageArea;
        }

        private void Replay(IExamInfo exam, string imageId, IEnumerable<KeyValuePair<ReferenceAreaEnum, string>> files)
        {
            var added = new List<ReferenceAreaEnum>();
            foreach (var file in files)
            {
                // A visual is made for each file, but a file that SetRecord rejects because it
                // does not exist is skipped, and its area keeps its earlier visual.
                var visual = CreateReplayVisual();
                if (visual.SetRecord(imageId, file.Value, exam))
                {
                    visual.AreaIndicator = file.Key;
                    // This write goes through OnCurrentVisualChanged, so filling the active area
                    // switches the active visual.
                    CurrentVisuals[file.Key] = visual;
                    added.Add(file.Key);
                }
            }
            // Raised once per replay with all filled areas, even when the list is empty; an area
            // filled twice appears twice.
            RaiseScanImageContentChanged(new List<ReferenceAreaEnum>(), added);
        }

        /// <summary>
        /// Changes the layout: a handler of DisplayFormatChanging may refuse it; areas the new
        /// layout has no room for are emptied, and the live visual stays in the first area.
        /// </summary>
        public void UpdateMultiDisplayFormat(MultiDisplayFormatEnum displayFormat, ReferenceAreaEnum activeArea = ReferenceAreaEnum.A,
            bool launchedByEndUser = false, bool needCopy = true, bool isCompare = false)
        {
            if (displayFormat != DisplayFormat)
            {
                var changing = new CancelEventArgs();
                var changingHandler = DisplayFormatChanging;
                // A handler that sets Cancel stops the whole call, including the change of active
                // area at the end.
                if (changingHandler != null) changingHandler(this, changing);
                if (changing.Cancel)
                {
                    return;
                }
                var pre = PreDisplayFormatChange;
                if (pre != null)
                {
                    // Handlers get the old layout and active area together with the new ones
                    // before anything changes.
                    pre(this, new NotifyEventArgs<DisplayFormateChangeArgs>(
                        new DisplayFormateChangeArgs(DisplayFormat, _activeImageArea, displayFormat, activeArea)));
                }
                DisplayFormat = displayFormat;
                var areas = AreaCount(displayFormat);
                // Example: Quad to Dual removes areas C and D (values 2 and 3), and A and B keep
                // their visuals.
                var removed = CurrentVisuals.Keys.Where(x => (int)x >= areas).ToList();
                foreach (var area in removed)
                {
                    CurrentVisuals.Remove(area);
                }
                if (removed.Count > 0)
                {
                    RaiseScanImageContentChanged(removed, new List<ReferenceAreaEnum>());
                }
                Raise(DisplayFormatChanged);
            }
            // Runs even when the layout is unchanged, so a same-format call only moves the active
            // area.
            ActiveImageArea = activeArea;
        }

        public IReplayVisual CreateReplayVisual()
        {
            // The new visual is in no area until Replay stores it.
            return new ReplayVisual(_probeManager);
        }

        [Obsolete]
        public void OnVisualActiveChanged(object sender, EventArgs e)
        {
            var visual = sender as IVisual;
            if (visual != null && visual.Active)
            {
                // Iterates over a snapshot, since handlers of the area change may edit
                // CurrentVisuals. If the visual sits in several areas, the last match becomes
                // active.
                foreach (var pair in CurrentVisuals.ToList())
                {
                    if (pair.Value == visual)
                    {
                        ActiveImageArea = pair.Key;
                    }
                }
            }
        }

        public void RaiseScanImageContentChanged(IList<ReferenceAreaEnum> removed, IList<ReferenceAreaEnum> added)
        {
            var handler = ImageAreaContentChanged;
            if (handler != null) handler(this, new CollectionChangedArgs<ReferenceAreaEnum>(removed, added));
        }

        public bool AreReplayImagesFromMultiPatients()
        {
            // Only replay visuals with an exam and a patient count, and the live visual is never
            // included. Profiles are compared by their own equality.
            var patients = CurrentVisuals.Values.OfType<IReplayVisual>()
                .Select(x => x.ExamInfo != null && x.ExamInfo.Patient != null ? x.ExamInfo.Patient.Profile : null)
                .Where(x => x != null).Distinct().ToList();
            // True only when at least two different profiles are shown.
            return patients.Count > 1;
        }

        public bool ReplayImagesFirstImageRendered()
        {
            return true;
        }

        /// <summary>
        /// The visuals of the other areas of the same column or row; the renderer's layout decides
        /// more, and there is none here.
        /// </summary>
        public IReadableList<IVisual> GetPossibleExtendVisuals(IVisual visual)
        {
            return new NotificationList<IVisual>();
        }

        public double GetReplayFrameRateStrategy(IProcessManager pm)
        {
            return 1.0;
        }

        public void ClearVisualCache()
        {
        }

        public IDisposable CacheVisualCineTime()
        {
            // A scope with no owner does nothing when disposed and does not touch the transaction
            // count.
            return new ScanImageContentGuard.Scope(null);
        }

        public void VisualRendered(IVisual visual)
        {
        }

        public void Dispose()
        {
            // Only the live visual is disposed, and only if it implements IDisposable.
            var liveVisual = LiveVisual as IDisposable;
            if (liveVisual != null)
            {
                liveVisual.Dispose();
            }
        }

        public static int AreaCount(MultiDisplayFormatEnum format)
        {
            // Dual and FormatOneVertical give 2, Triplex 3, Quad 4, and any other format, Single
            // included, gives 1.
            switch (format)
            {
                case MultiDisplayFormatEnum.Dual:
                case MultiDisplayFormatEnum.FormatOneVertical:
                    return 2;
                case MultiDisplayFormatEnum.Triplex:
                    return 3;
                case MultiDisplayFormatEnum.Quad:
                    return 4;
                default:
                    return 1;
            }
        }

        private void OnCurrentVisualChanged(ReferenceAreaEnum area, IVisual oldVisual, IVisual newVisual)
        {
            // Only the active area matters. An empty old slot stands for LiveVisual, because
            // ActiveVisual showed the live visual while the area was empty.
            if (area == _activeImageArea && oldVisual != newVisual)
            {
                OnActiveVisualChanged(oldVisual ?? LiveVisual);
            }
        }

        private void OnActiveVisualChanged(IVisual oldVisual)
        {
            // Unsubscribing before subscribing means a visual that stays active still ends up
            // subscribed once.
            if (oldVisual != null)
            {
                oldVisual.WorkingModesChanged -= OnActiveVisualWorkingModesChanged;
            }
            if (ActiveVisual != null)
            {
                ActiveVisual.WorkingModesChanged += OnActiveVisualWorkingModesChanged;
            }
            Raise(ActiveVisualChanged);
        }

        private void OnActiveVisualWorkingModesChanged(object sender, CollectionChangedArgs<IMode> e)
        {
            var handler = ActiveVisualWorkingModesChanged;
            if (handler != null) handler(this, e);
        }

        private void OnAdornersChanged(object sender, CollectionChangedArgs<IAdorner> e)
        {
            var handler = AdornerCollectionChanged;
            if (handler != null) handler(this, e);
        }

        private void Raise(EventHandler handler, object sender = null)
        {
            // With no sender given, the scan image itself is the sender.
            if (handler != null) handler(sender ?? this, EventArgs.Empty);
        }

        /// <summary>
        /// Content transactions; the layout named when the outermost one ends is applied then.
        /// </summary>
        private class ScanImageContentGuard : IScanImageContentGuard
        {
            private int _depth;

            public event EventHandler TransactionEnd;

            public IDisposable StartTransaction()
            {
                // Each StartTransaction must be matched by one EndTransaction, directly or by
                // disposing the returned scope.
                _depth++;
                return new Scope(this);
            }

            public void EndTransaction(MultiDisplayFormatEnum? layout = null)
            {
                // The count never drops below zero, so an unmatched end still raises
                // TransactionEnd.
                if (_depth > 0)
                {
                    _depth--;
                }
                // Only the outermost end raises TransactionEnd; inner ends just lower the count.
                if (_depth == 0)
                {
                    var handler = TransactionEnd;
                    if (handler != null) handler(this, EventArgs.Empty);
                }
            }

            public bool InTransaction()
            {
                return _depth > 0;
            }

            internal sealed class Scope : IDisposable
            {
                private ScanImageContentGuard _owner;

                public Scope(ScanImageContentGuard owner)
                {
                    _owner = owner;
                }

                public void Dispose()
                {
                    // The InTransaction check stops a scope from ending a transaction once the
                    // count is already zero.
                    if (_owner != null && _owner.InTransaction())
                    {
                        _owner.EndTransaction();
                    }
                    // Clearing the owner makes a second Dispose do nothing.
                    _owner = null;
                }
            }
        }
    }
}
