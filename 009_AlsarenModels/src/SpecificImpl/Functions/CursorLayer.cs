/*
 * Base for cursor layers that turns a stream of small moves into debounced background work. Move
 * applies each delta through OnMove and, when it succeeds, restarts a dispatcher delay action;
 * when the delay expires OnTimeout marks the live visual as moving and runs MoveEnd on a task
 * manager, with OnContinue as the completion callback. A lock-guarded counter folds timeouts that
 * arrive while MoveEnd runs into one further run, and when the counter returns to zero with no
 * delay pending, OnMoveComplete clears the moving flag.
 */
using System;
using System.Windows.Threading;
using System.Xml.Serialization;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Times;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Utilities;
using Alsaren.Models.Base.Visuals;
using Alsaren.Utilities;
using UtilityService;

namespace Alsaren.Models.SpecificImpl.Functions
{
    /// <summary>
    /// This is an abstract class to represent the Measurement Layer in business logic.
    /// Also include and abstract class to prepare a cursor to be moved when it is stand on top of its respective 
    ///     full measurement layer and mouse is hovering over its respective cursor or the track ball is being rolled.
    /// </summary>
    public abstract class CursorLayer : Infrastructure.Collections.INamedObject<string>
    {
        /// <summary>
        /// Read once per process; when false the detailed traces are skipped while ForceWriteLine
        /// messages still appear.
        /// </summary>
        private static bool _logCursorLayer = ResourceManager.GetValue<bool>("DebugLog", "DebugCursorLayer", false);

        public event EventHandler EnabledChanged;

        private bool _enabled;
        private readonly object _taskCountLock = new object();
        protected int _timeoutIntervals;
        private bool _builtInDelayAction;

        protected IDelayAction _delayAction;
        private ITaskManager _taskManager;
        /// <summary>
        /// 0 means idle, 1 means one MoveEnd run in progress, higher values count timeouts that
        /// arrived during that run. Changed only under _taskCountLock; volatile so StopMove's
        /// unlocked polling sees updates.
        /// </summary>
        private volatile int _taskCount;

        public bool ToBeEnabled { get; set; }
        public bool Enabled
        {
            get { return _enabled; }
            set
            {
                // Assigning the current value again raises nothing.
                if (_enabled != value)
                {
                    _enabled = value;
                    OnEnableChanged();
                }
            }
        }

        public string Name { get; private set; }
        public int TimeoutIntervals { get { return _timeoutIntervals; } }

        /// <summary>
        /// Constructor for CursorLayer
        /// </summary>        
        protected CursorLayer(string name, bool builtInDelayAction = true)
        {
            _builtInDelayAction = builtInDelayAction;
            Name = name;
            // Convert.ToInt32 throws FormatException if the setting text is not an integer,
            // failing construction.
            int intervals = Convert.ToInt32(ResourceManager.AppSettings("TrackBallAndKeyboard", "TimeoutAfterMoveRoi", "150"));
            _timeoutIntervals = intervals;
            // When false, a subclass must call InitializeDelayAction itself before Move,
            // IsFirstMove or OnContinue use _delayAction.
            if (_builtInDelayAction)
            {
                InitializeDelayAction(intervals);
            }

            var factory = ServiceManager.Instance.GetService<ITaskManagerFactory>();
            _taskManager = factory.GetTaskManager("CursorLayer", System.Threading.ThreadPriority.Normal);
        }

        /// <summary>
        /// Time of the latest delay start, used only to log how long the wait took before MoveEnd
        /// began.
        /// </summary>
        private double _startTick;
        protected virtual void InitializeDelayAction(int intervals, VDispatcherPriority priority = VDispatcherPriority.Background)
        {
            _timeoutIntervals = intervals;
            _delayAction = ServiceManager.MainDispatcher.CreateDelayAction(intervals, priority, OnTimeout);
        }

        protected void OnTimeout()
        {
            lock (_taskCountLock)
            {
                // Only the first request starts a task; e.g. timeouts raising the count to 1, 2, 3
                // start one MoveEnd and leave two queued, which OnContinue collapses into a single
                // rerun.
                if ((++_taskCount) == 1)
                {
                    var liveVisual = ServiceManager.Instance.GetService<IProbeManager>().ScanImage.LiveVisual;
                    liveVisual.Moving = true;
                    Logger.ForceWriteLine("CursorLayer.MoveEnd run. Delay: {0:F1} ms", 1000 * (CpuClock.Current - _startTick));
                    _taskManager.StartNewTaskProxy("CursorMove", MoveEnd, OnContinue);
                }
                else
                {
                    Logger.ForceWriteLineIf(_logCursorLayer, "CursorLayer.MoveEnd cached. {0}", _taskCount);
                }
            }
        }

        /// <summary>
        /// Runs when a MoveEnd task finishes. With count 3 it drops to 2, resets to 1 and restarts
        /// MoveEnd once, so any number of queued timeouts costs one extra run; with count 1 it
        /// drops to 0 and completes.
        /// </summary>
        private void OnContinue(TaskProxy obj)
        {
            bool exeucte = false;
            lock (_taskCountLock)
            {
                _taskCount--;
                if (_taskCount == 0)
                {
                    // A new move restarted the delay while MoveEnd ran, so completion is left to
                    // the run its timeout will start and the moving flag stays set.
                    if (_delayAction.Pending)
                    {
                        Logger.ForceWriteLine("CursorLayer.OnContinueForPending");
                    }
                    else
                    {
                        var liveVisual = ServiceManager.Instance.GetService<IProbeManager>().ScanImage.LiveVisual;
                        OnMoveComplete(liveVisual);
                        Logger.ForceWriteLineIf(_logCursorLayer, "CursorLayer.Completed");
                    }
                }
                else if (_taskCount > 0)
                {
                    Logger.ForceWriteLine("CursorLayer.OnContinue(cached requests:{0})", _taskCount);
                    _taskCount = 1;
                    exeucte = true;
                }
            }
            // Started after releasing the lock so the hook and task start never run while holding
            // it; the counter already reads 1, so timeouts arriving meanwhile are queued.
            if (exeucte)
            {
                OnPendingIdle();
                _taskManager.StartNewTaskProxy("CursorMove", MoveEnd, OnContinue);
            }
        }

        protected virtual void OnMoveComplete(IVisual ownerVisual)
        {
            var liveVisual = ownerVisual as ILiveVisual;
            if (liveVisual != null)
            {
                liveVisual.Moving = false;
            }
        }

        protected virtual void OnPendingIdle()
        {
            
        }
        /// <summary>
        /// Cancels under the lock so it cannot interleave with DoMoveAction restarting the delay,
        /// then polls the counter every millisecond; after one second it gives up, so
        /// OnMoveComplete may run while MoveEnd is still executing.
        /// </summary>
        public void StopMove(IVisual ownerVisual)
        {
            lock (_taskCountLock)
            {
                _delayAction?.Cancel();
            }
            var clock = new CpuClock();
            while (_taskCount != 0)
            {
                System.Threading.Thread.Sleep(1);
                if (clock.TotalSeconds > 1)
                {
                    Logger.ForceWriteLine("CursorLayer.StopMove timeout, current task count:{0}. continue anyway.", _taskCount);
                    break;
                }
            }
            OnMoveComplete(ownerVisual);
        }
        /// <summary>
        /// True when no delay is pending and no MoveEnd work is counted, meaning the move starts a
        /// new drag rather than continuing one.
        /// </summary>
        protected virtual bool IsFirstMove()
        {
            return !_delayAction.Pending && _taskCount == 0;
        }
        public bool Move(int dx, int dy)
        {
            // Read before the delay is cancelled below, so a delay still pending from the previous
            // move counts as a continuation.
            bool isFirstMove = IsFirstMove();
            lock (_taskCountLock)
            {
                _delayAction.Cancel();
            }
            try
            {
                // Only a move that OnMove accepts restarts the delay; a rejected move leaves it
                // cancelled, and exceptions are logged and reported as false.
                var b = OnMove(dx, dy);
                if (b)
                {
                    if (isFirstMove)
                    {
                        Logger.ForceWriteLine("AuditTrial: {0} move", Name);
                    }
                    DoMoveAction(true);
                    Logger.ForceWriteLineIf(_logCursorLayer, "CursorLayer {0} Move. dx:{1}, dy:{2}. TaskRequest:{3}", GetType().Name, dx, dy, _taskCount);
                }
                return b;
            }
            catch (Exception ex)
            {
                Logger.WriteLineError("{0}", ex);
                return false;
            }
        }

        protected virtual void DoMoveAction(bool delay)
        {
            if (delay)
            {
                lock (_taskCountLock)
                {
                    _startTick = CpuClock.Current;
                    _delayAction.BeginInvoke();
                }
            }
            else
            {
                OnTimeout();
            }
        }

        /// <summary>
        /// Accepts no movement by default, so Move returns false and schedules nothing unless a
        /// subclass overrides this.
        /// </summary>
        protected virtual bool OnMove(int dx, int dy) { return false; }
        protected virtual void MoveEnd() { }

        protected virtual bool OnEnableChanging() { return true; }
        protected virtual void OnEnableChanged()
        {
            var handler = EnabledChanged;
            if (handler != null)
                handler.Invoke(this, EventArgs.Empty);
        }

        protected bool IsScanImageRotated()
        {
            var probeManager = ServiceManager.Instance.GetService<IProbeManager>();
            var layoutSchema = probeManager.ScanImage.LayoutSchema;
            return layoutSchema.ScanImageRotationEnabled && !NumericTools.AlmostEquals(layoutSchema.Rotation, 0.0);
        }

        /// <summary>
        /// Maps the raw delta to screen axes, then swaps X and Y when IsScanImageRotate90Or270
        /// reports true; e.g. at 90 degrees (3, 1) becomes (-1, 3) and is returned as (3, -1).
        /// </summary>
        protected DataTypes.IntPoint GetTransformResizeMovement(int dx, int dy)
        {
            var probeManager = ServiceManager.Instance.GetService<IProbeManager>();
            var layoutSchema = probeManager.ScanImage.LayoutSchema;
            var xyMovement = TranslateToScreenMovement(dx, dy);
            if (layoutSchema.IsScanImageRotate90Or270())
            {
                return new DataTypes.IntPoint(xyMovement.Y, xyMovement.X);
            }
            return new DataTypes.IntPoint(xyMovement.X, xyMovement.Y);
        }

        /// <summary>
        /// Rotates the delta by the layout angle; only angles close to 90, 180 and 270 are handled
        /// and any other angle returns it unchanged. E.g. (2, 5) becomes (-5, 2) at 90, (-2, -5) at
        /// 180 and (5, -2) at 270.
        /// </summary>
        private DataTypes.IntPoint TranslateToScreenMovement(int x, int y)
        {
            var pos = new DataTypes.IntPoint(x, y);
            var probeManager = ServiceManager.Instance.GetService<IProbeManager>();
            var layoutSchema = probeManager.ScanImage.LayoutSchema;
            var imageRotation = layoutSchema.Rotation;

            if (layoutSchema.ScanImageRotationEnabled &&
                !NumericTools.AlmostEquals(layoutSchema.Rotation, 0.0))
            {
                if (NumericTools.AlmostEquals(imageRotation, 90.0))
                {
                    pos.X = -y;
                    pos.Y = x;
                }
                else if (NumericTools.AlmostEquals(imageRotation, 180.0))
                {
                    pos.X = -x;
                    pos.Y = -y;
                }
                else if (NumericTools.AlmostEquals(imageRotation, 270.0))
                {
                    pos.X = y;
                    pos.Y = -x;
                }
            }

            return pos;
        }
    }
}
