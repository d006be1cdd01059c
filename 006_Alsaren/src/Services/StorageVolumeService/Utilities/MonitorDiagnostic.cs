/*
 * Runs a modal dialog in which the user marks which attached monitor is the main monitor and which
 * is the touch monitor. MonitorDiagnosticVM wraps each MonitorDevice in a MonitorViewModel and
 * opens a 1×1 borderless owner window with ShowDialog. When that window loads, it opens one
 * diagnostic window per monitor through a factory registered beforehand. Each MonitorViewModel
 * raises MonitorTypeChanged through its ProcessingBreaker, and the parent's handler clears
 * conflicting roles on other monitors and fills in a missing role. The close command decides
 * whether choices are submitted; on submit, each view model writes its resulting MonitorType back
 * into its MonitorDevice.
 */
using Alsaren.Services.StorageVolumeService.Utilities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Commands;
using Alsaren.Infrastructure.DataTypes;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Models.Base.Utilities;
using Alsaren.Services.StorageVolumeService.Mccs;
using Alsaren.Utilities;
using System.Linq;
using System.Windows.Markup;
namespace Alsaren.Services.StorageVolumeService.Utilities
{
    /// <summary>
    /// The constructor does not return until the owner window is closed, because Show blocks in
    /// ShowDialog.
    /// </summary>
    public class MonitorDiagnosticVM : ViewModel
    {
        private readonly ProcessingBreaker _processingBreaker;
        
        public ReadOnlyObservableCollection<MonitorViewModel> Monitors { get; private set; }
        public ButtonCommand CloseCommand { get; private set; }
        public bool IsSumbit { get; private set; }

        /// <summary>
        /// This factory is shared by all instances. It must be registered through
        /// RegisterDiagnosticWindowFactory before a MonitorDiagnosticVM is constructed, because
        /// OnParentWindowLoaded invokes it without a check.
        /// </summary>
        private static Func<MonitorViewModel, Window> _diagnosticWindowCreator;
        private Window _parentWindow;

        internal MonitorDiagnosticVM(MonitorDevice debugMainMonitor,MonitorDevice debugTouchMonitor, INamedList<MonitorDevice> monitorDevices)
        {
            ObservableCollection<MonitorViewModel> retVal = new ObservableCollection<MonitorViewModel>();
            CloseCommand = new ButtonCommand("Close", OnCloseCommandExecuted);
            _processingBreaker = new ProcessingBreaker();
            Monitors = retVal.AsReadOnly();
            var monitorCounts = monitorDevices.Count;
            foreach (var monitor in monitorDevices)
            {
                // Initial roles are set by comparing each device by reference with the two debug
                // monitors. The total count is passed so that a lone monitor is treated as main on
                // submit.
                var monitorVM = new MonitorViewModel(monitor, this, monitor == debugMainMonitor, monitor == debugTouchMonitor, monitorCounts);
                retVal.Add(monitorVM);
                monitorVM.MonitorTypeChanged+=OnMonitorTypeChanged;
            }
            // Blocks here in ShowDialog until OnCloseCommandExecuted closes the window, so the
            // whole dialog runs inside the constructor.
            Show();
        }

        private void OnCloseCommandExecuted(object args)
        {
            // Any non-null command parameter counts as a submit; a null parameter closes without
            // changing the devices.
            IsSumbit = args != null;
            foreach (var monitor in Monitors)
            {
                // Each monitor is detached from the role handler, then told whether to write its
                // role back, and then raises Closed.
                monitor.MonitorTypeChanged -= OnMonitorTypeChanged;
                monitor.OnClosing(IsSumbit);
            }
            // Closing the owner window ends the ShowDialog call made in Show, which lets the
            // constructor return.
            _parentWindow.Close();
        }

        private void Show()
        {
            _parentWindow = new Window();
            // A 1×1 borderless window serves only as the modal owner; the per-monitor windows do
            // the visible work.
            _parentWindow.Width = 1;
            _parentWindow.Height = 1;
            _parentWindow.WindowStyle = WindowStyle.None;
            _parentWindow.ResizeMode = ResizeMode.NoResize;
            _parentWindow.Loaded += OnParentWindowLoaded;
            _parentWindow.DataContext = this;
            _parentWindow.ShowDialog();
        }

        private void OnParentWindowLoaded(object sender, RoutedEventArgs e)
        {
            foreach (var monitor in Monitors)
            {
                // Debug windows are opened modeless with Show, so all of them are up at once while
                // the owner's modal loop runs.
                Window debugWindow = _diagnosticWindowCreator.Invoke(monitor);
                debugWindow.Show();
            }
        }

        public static void RegisterDiagnosticWindowFactory(Func<MonitorViewModel, Window> creator)
        {
            _diagnosticWindowCreator = creator;
        }

        private void OnMonitorTypeChanged(object sender, EventArgs e)
        {
            // While this breaker reports Paused, the event is ignored. The body runs inside that
            // breaker's PauseProcessing scope, so MonitorTypeChanged events raised by the flag
            // changes below can return here without repeating the fix-up.
            if (_processingBreaker.Paused ) return;

            using (_processingBreaker.PauseProcessing())
            {
                MonitorViewModel monitor = sender as MonitorViewModel;
                if (monitor != null)
                {
                    // When the sender has just become main, every other monitor's main flag is
                    // cleared; the touch block below does the same for touch.
                    if (monitor.IsMainMonitor)
                    {
                        foreach (var mvm in Monitors)
                        {
                            if (mvm != monitor && monitor.IsMainMonitor)
                            {
                                mvm.IsMainMonitor = false;
                            }
                        }
                    }

                    if (monitor.IsTouchMonitor)
                    {
                        foreach (var mvm in Monitors)
                        {
                            if (mvm != monitor && monitor.IsTouchMonitor)
                            {
                                mvm.IsTouchMonitor = false;
                            }
                        }
                    }
                   
                }

                // If no monitor is main, the first monitor that is not touch becomes main; then,
                // if none is touch, the first non-main monitor becomes touch. Example: A is main,
                // B is touch and C has no role. The user ticks main on B, whose setter clears B's
                // touch. This handler then clears A's main, finds no touch monitor and makes A
                // touch.
                var main = Monitors.FirstOrDefault(x => x.IsMainMonitor);
                if (main == null)
                {
                    monitor = Monitors.FirstOrDefault(x =>  !x.IsTouchMonitor);
                    if (monitor != null) monitor.IsMainMonitor = true;
                }

                var touch = Monitors.FirstOrDefault(x => x.IsTouchMonitor);
                if (touch == null)
                {
                    monitor = Monitors.FirstOrDefault(x => !x.IsMainMonitor);
                    if (monitor != null) monitor.IsTouchMonitor = true;
                }
            }
        }
    }

    /// <summary>
    /// Exposes one monitor's current position and size as doubles for a window placed over it,
    /// together with its main and touch role flags.
    /// </summary>
    public class MonitorViewModel : ViewModel
    {
        private readonly MonitorDevice _monitorDevice;
        public event EventHandler Closed;
        internal event EventHandler MonitorTypeChanged;

        private bool _isMainMonitor;
        /// <summary>
        /// Setting main to true also clears this monitor's touch flag, inside a PauseProcessing
        /// scope on the breaker that holds OnMonitorTypeChanged as its callback.
        /// </summary>
        public bool IsMainMonitor
        {
            get { return _isMainMonitor; }
            set
            {
                if (_isMainMonitor == value) return;
                _isMainMonitor = value;
                using (_processingBreaker.PauseProcessing())
                {
                    if (_isMainMonitor && IsTouchMonitor)
                    {
                        IsTouchMonitor = false;
                    }
                }

                RaisePropertyChanged(() => IsMainMonitor);
            }
        }

        private bool _isTouchMonitor;
        /// <summary>
        /// This mirrors IsMainMonitor: turning touch on clears main, so these setters never leave
        /// one monitor in both roles. Here the field itself is assigned inside the pause scope.
        /// </summary>
        public bool IsTouchMonitor
        {
            get { return _isTouchMonitor; }
            set
            {
                if (_isTouchMonitor == value) return;
                using (_processingBreaker.PauseProcessing())
                {
                    _isTouchMonitor = value;
                    if (_isTouchMonitor && IsMainMonitor)
                    {
                        IsMainMonitor = false;
                    }
                }

                RaisePropertyChanged(() => IsTouchMonitor);
            }
        }

        public double Left { get { return _monitorDevice.CurrentSetting.Left; } }
        public double Top { get { return _monitorDevice.CurrentSetting.Top; } }
        public double Width { get { return _monitorDevice.CurrentSetting.Width; } }
        public double Height { get { return _monitorDevice.CurrentSetting.Height; } }
        public MonitorDiagnosticVM Parent { get; private set; }
        public bool HasOnlyOneMonitor { get; private set; }
        private readonly ProcessingBreaker _processingBreaker;
        public MonitorViewModel(MonitorDevice monitorDevice, MonitorDiagnosticVM parent, bool isIsMainMonitor=false, bool isIsTouchMonitor=false, int totalMonitorCounts = 0)
        {
            _monitorDevice = monitorDevice;
            Parent = parent;
            // With zero or one monitor in the list, this monitor becomes main on submit whatever
            // its flags say.
            HasOnlyOneMonitor = totalMonitorCounts <= 1;
            _isMainMonitor = isIsMainMonitor;
            _isTouchMonitor = isIsTouchMonitor;
            // The breaker is given OnMonitorTypeChanged as its callback, which is the only place
            // in this class that raises MonitorTypeChanged.
            _processingBreaker = new ProcessingBreaker(OnMonitorTypeChanged);
        }

        private void OnMonitorTypeChanged()
        {
            var handler = MonitorTypeChanged;
          
            if (handler != null) handler(this, EventArgs.Empty);
        }

        /// <summary>
        /// On submit, main takes precedence over touch: a monitor with both flags, or the only
        /// monitor, becomes MainMonitor, and a monitor with neither flag gets Unknow. Without
        /// submit, the device is left unchanged. Closed is raised in both cases.
        /// </summary>
        internal void OnClosing(bool submit)
        {
            if (submit)
            {
                var mt = MonitorType.Unknow;
                if (_isMainMonitor || HasOnlyOneMonitor)
                {
                    mt = MonitorType.MainMonitor;
                }
                else  if (_isTouchMonitor)
                {
                    mt = MonitorType.TouchMonitor;
                }
                _monitorDevice.UpdateMonitorType(mt);
            }
            
            OnClosed();
        }

        private void OnClosed()
        {
            var handler = Closed;
            if (handler != null) handler(this, EventArgs.Empty);
        }
    }

}
