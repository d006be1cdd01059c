/*
 * Routes pointer input from visual areas to listeners and manages replayed adorners. SetPosition
 * first lets a left press or a tap select the touched visual and activate its image area. Unless
 * that consumed the event, it wraps the point in a MultiRegionPointInfo and raises
 * PositionChanged. During a cross-region transaction, the point is also converted into matching
 * areas of the visuals the scan image reports as extensions. Screen conversion uses a per-area
 * converter registered by a view, or else the injected point converter.
 */
using System;
using System.Linq;
using System.Diagnostics;
using System.Threading;

using Alsaren.Enums;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.Interfaces;
using Alsaren.Modules.RenderModule.CustomEventArgs;
using Alsaren.Models.Base;
using Alsaren.Models.Base.VisualAreas;
using Alsaren.Models.Base.Visuals;

namespace Alsaren.Modules.RenderModule
{
    public class RenderServiceImpl : IRenderService, IPostInitialize
    {
        private readonly ICrossRegionPointConverter _pointConverter;
        /// <summary>
        /// Keys are area instances, and an entry stays until RegisteToScreenPointConverter is
        /// called for that area with a null converter.
        /// </summary>
        private readonly System.Collections.Generic.Dictionary<IVisualArea, Func<System.Windows.Point, System.Windows.Point>> _screenPointConverters =
            new System.Collections.Generic.Dictionary<IVisualArea, Func<System.Windows.Point, System.Windows.Point>>();

        public RenderServiceImpl(ICrossRegionPointConverter pointConverter)
        {
            _pointConverter = pointConverter;
            // The AuxiliaryLineLayer created here is the one SetPosition consults, and it stays
            // the same instance for the service's life because its setter is private.
            AdornerFactory = new AdornerFactory();
            AuxiliaryLineLayer = new AuxiliaryLineLayer();
        }

        #region Public Properties

        public event EventHandler<VisualAreaEventArgs> PositionChanged;

        public event EventHandler ReplayedAdornersCleared;

        public event EventHandler<VisualSelectedEventArgs> VisualSelected;

        public IAdornerFactory AdornerFactory
        {
            get;
            private set;
        }

        public AuxiliaryLineLayer AuxiliaryLineLayer
        {
            get;
            private set;
        }

        #endregion Public Properties

        #region Raise Events

        protected virtual void OnVisualSelected(VisualSelectedEventArgs e)
        {
            // Copying the delegate to a local before the null check avoids invoking null if the
            // last handler unsubscribes between the check and the call; the other raisers follow
            // the same pattern.
            var handler = VisualSelected;
            if (handler != null)
                handler(this, e);
        }

        public void OnReplayedAdornersCleared(EventArgs e)
        {
            EventHandler handler = ReplayedAdornersCleared;
            if (handler != null)
                handler(this, e);
        }

        private void OnPositionChanged(VisualAreaEventArgs e)
        {
            EventHandler<VisualAreaEventArgs> handler = PositionChanged;
            if (handler != null)
                handler(this, e);
        }

        #endregion Raise Events

        public void SetPosition(PointInfo pointInfo)
        {
            var probeManager = ServiceManager.Instance.GetService<IProbeManager>();
            var scanImage = probeManager.ScanImage;

            // Selection applies to any Tap. A left-button MouseDown counts only when the auxiliary
            // line layer is both enabled and visible and the press was not promoted from touch.
            if ((pointInfo.Action == PointAction.MouseDown && pointInfo.LeftButtonPressed && AuxiliaryLineLayer.Enabled && AuxiliaryLineLayer.IsVisible && !pointInfo.IsTouchPromotedMouseEvent) || pointInfo.Action == PointAction.Tap)
            {
                if (pointInfo.VisualArea != null)
                {
                    var visual = pointInfo.VisualArea.Mode?.Visual ?? pointInfo.VisualArea.OriginalVisual;
                    if (visual != null)
                    {
                        var args = new VisualSelectedEventArgs(visual);
                        OnVisualSelected(args);
                        if (!args.Handled)
                        {
                            // Only a change of area is applied. If the switch leaves ActiveVisual
                            // as the same object, the event is marked handled and PositionChanged
                            // is not raised; if the active visual changed, the event goes on to
                            // listeners.
                            if (scanImage.ActiveImageArea != visual.AreaIndicator)
                            {
                                var originalActivedVisual = scanImage.ActiveVisual;

                                scanImage.ActiveImageArea = visual.AreaIndicator;
                                if (originalActivedVisual == scanImage.ActiveVisual)
                                {
                                    pointInfo.Handled = true;
                                }
                            }
                        }
                    }
                }
            }

            if (!pointInfo.Handled)
            {
                MultiRegionPointInfo regionArg = new MultiRegionPointInfo();
                // Fan-out runs only inside a cross-region transaction, only for areas with a mode,
                // only for the listed pointer and touch actions, and only for Image or Graphy
                // areas.
                if (_crossRegionTransactionLevel > 0 && pointInfo.VisualArea.Mode != null)
                {
                    if (pointInfo.Action == PointAction.MouseDown ||
                        pointInfo.Action == PointAction.MouseUp ||
                        pointInfo.Action == PointAction.MouseMove ||
                        pointInfo.Action == PointAction.MouseDoubleClick ||
                        pointInfo.Action == PointAction.TouchDown ||
                        pointInfo.Action == PointAction.TouchMove ||
                        pointInfo.Action == PointAction.TouchUp ||
                        pointInfo.Action == PointAction.TouchEnter ||
                        pointInfo.Action == PointAction.TouchLeave ||
                        pointInfo.Action == PointAction.HoldGesture)
                    {
                        if (pointInfo.VisualArea.VisualAreaType == VisualAreaTypeEnum.Image ||
                            pointInfo.VisualArea.VisualAreaType == VisualAreaTypeEnum.Graphy)
                        {
                            try
                            {
                                var possibleExtendVisuals = scanImage.GetPossibleExtendVisuals(pointInfo.VisualArea.Mode.Visual);
                                if (possibleExtendVisuals.Count > 0)
                                {
                                    foreach (var visual in possibleExtendVisuals)
                                    {
                                        var originianMode = pointInfo.VisualArea.Mode;
                                        // In each extension visual, the first area whose mode has
                                        // the same ModeType as the source area's mode receives the
                                        // point; visuals without such an area are skipped.
                                        var visualArea = visual.VisualAreas.FirstOrDefault(x => x.Mode != null && x.Mode.ModeType == originianMode.ModeType);
                                        if (visualArea != null)
                                        {
                                            var convertedPoint = _pointConverter.ToArea(pointInfo, visualArea);
                                            // PointInfo defines no equality operator, so this is a
                                            // reference check: a converter that returns the input
                                            // object adds nothing.
                                            if (convertedPoint != pointInfo)
                                            {
                                                regionArg.AllRegionPoints.Add(convertedPoint);
                                            }
                                        }
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                // A failure is logged, and points converted before it are kept, so
                                // the event still goes out with at least the primary point.
                                Logger.WriteLineError("RenderService, fail to convert mouse point across visual areas. Details:{0}", ex);
                            }
                        }
                    }
                }

                // regionArg takes the primary point's fields, LeftButtonUp included, but not its
                // Handled flag.
                regionArg.SetFieldValue(
                    pointInfo.VisualArea, pointInfo.Action, pointInfo.LeftButtonPressed,
                    pointInfo.LogicPoint, pointInfo.PhyPoint, pointInfo.ContainerBound,
                    pointInfo.XUnit, pointInfo.YUnit, pointInfo.OriginalSource,
                    pointInfo.DragItem, pointInfo.PixelPerX, pointInfo.PixelPerY, pointInfo.LeftButtonUp);
                // The primary point is inserted at index 0 after the loop so it precedes the
                // converted points. AllAreas is then built from the finished list, which keeps the
                // two lists index-aligned as ResetToSinglePoint expects.
                regionArg.AllRegionPoints.Insert(0, pointInfo);
                regionArg.IsTouchPromotedMouseEvent = pointInfo.IsTouchPromotedMouseEvent;
                regionArg.AllAreas.AddRange(regionArg.AllRegionPoints.Select(x => x.VisualArea));

                var args = new VisualAreaEventArgs(regionArg);
                OnPositionChanged(args);
            }
        }

        private bool HasReplayedAdroner(IVisual visual)
        {
            // True when any adorner in any area of the visual implements IAdornerEntry with
            // IsReplayed set.
            return visual.VisualAreas.Any(x => x.Adorners.Any(a => a is IAdornerEntry && ((IAdornerEntry)a).IsReplayed));
        }

        public void ClearReplayedAdorners(bool clearClipImageId = true)
        {
            var flag = false;
            var scanImage = ServiceManager.Instance.GetService<IProbeManager>().ScanImage;
            foreach (IVisual visual in scanImage.CurrentVisuals.Values)
            {
                // The check runs before each visual is cleared, since afterwards no replayed
                // adorner would remain to find. Once one is found the checks stop, but every
                // visual is still cleared. With three visuals and only the second holding replayed
                // adorners, ReplayedAdornersCleared is raised once.
                if(!flag) {
                    if(HasReplayedAdroner(visual)) {
                        flag = true;
                    }
                }
                visual.ClearReplayedAdorners(clearClipImageId);
            }
            if(flag) {
                OnReplayedAdornersCleared(EventArgs.Empty);
            }
        }

        /// <summary>
        /// As ClearReplayedAdorners, for one visual.
        /// </summary>
        public void ClearReplayedAdornersOnVisual(IVisual visual, bool clearClipImageId = true)
        {
            // The check happens before clearing, so the event is raised only if something replayed
            // was present.
            var flag = HasReplayedAdroner(visual);
            visual.ClearReplayedAdorners(clearClipImageId);
            if (flag)
            {
                OnReplayedAdornersCleared(EventArgs.Empty);
            }
        }

        #region Cross Annotation

        /// <summary>
        /// Above zero while a cross-region transaction is open with the setting enabled;
        /// SetPosition reads it to decide whether to fan points out.
        /// </summary>
        private int _crossRegionTransactionLevel;

        public void PostInitialize() {
        }

        IDisposable IRenderService.CreateCrossRegionOperationTransaction()
        {
            return new CrossRegionOperationTransaction(this);
        }

        // Written for the build: the converter the area's view registered places points on the screen;
        // an area no view shows goes through the point converter the service is made with.
        Alsaren.DataTypes.DPoint IRenderService.ConvertToScreenPosition(IVisualArea visualArea, Alsaren.DataTypes.DPoint logicalPoint)
        {
            Func<System.Windows.Point, System.Windows.Point> converter;
            // The null check is needed because Dictionary.TryGetValue throws on a null key; a null
            // area goes straight to the injected converter.
            if (visualArea != null && _screenPointConverters.TryGetValue(visualArea, out converter))
            {
                // The DPoint argument and result convert to and from System.Windows.Point, which
                // the registered delegate works in.
                return converter(logicalPoint);
            }
            return _pointConverter.ToScreen(visualArea, logicalPoint);
        }

        void IRenderService.RegisteToScreenPointConverter(IVisualArea visualArea, Func<System.Windows.Point, System.Windows.Point> converter)
        {
            // A null converter unregisters the area; any other value replaces an earlier
            // registration.
            if (converter == null)
            {
                _screenPointConverters.Remove(visualArea);
            }
            else
            {
                _screenPointConverters[visualArea] = converter;
            }
        }

        private class CrossRegionOperationTransaction : IDisposable
        {
            /// <summary>
            /// Recorded once at construction, so Dispose decrements only when the constructor
            /// incremented, even if the setting changes in between.
            /// </summary>
            private readonly bool _canCrossRegion;

            private readonly RenderServiceImpl _owner;

            public CrossRegionOperationTransaction(RenderServiceImpl owner)
            {
                if (owner == null) throw new ArgumentNullException("owner");
                _owner = owner;

                var setting = ServiceManager.Instance.GetService<ISystemSettingValues>();
                // EnableCrossRegionOperation defaults to false, in which case the transaction
                // leaves the level untouched and does nothing on dispose.
                _canCrossRegion = setting.GetParameterValue<bool>("EnableCrossRegionOperation", false);
                if (_canCrossRegion)
                {
                    var cnt = Interlocked.Increment(ref _owner._crossRegionTransactionLevel);
                    // Interlocked keeps the count consistent across threads. A level other than 1
                    // after incrementing means another transaction is still open; it is logged,
                    // and the DebugBreaks/MultiImagesMeasureError resource flag, when true, also
                    // breaks into the debugger.
                    if (cnt != 1)
                    {
                        Logger.WriteLineError("RenderService DebugBreak, unexpected transaction level: {0}.", cnt);
                        if (ResourceManager.GetValue("DebugBreaks", "MultiImagesMeasureError", false))
                        {
                            Debugger.Break();
                        }
                    }
                }
            }

            public void Dispose()
            {
                if (_canCrossRegion)
                {
                    Interlocked.Decrement(ref _owner._crossRegionTransactionLevel);
                }
            }
        }

        #endregion Cross Annotation
    }
}
