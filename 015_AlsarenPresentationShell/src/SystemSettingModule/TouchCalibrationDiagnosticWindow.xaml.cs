/*
 * Touch-screen maintenance tool. It runs the Windows tabcal utility to calibrate, or to clear
 * calibration for, the secondary monitor; it maps the digitizer to a chosen monitor; and it opens
 * a full-screen touch grid test. Only one operation runs at a time: UpdateBtnEabled disables every
 * command button except the active one, then re-enables them all when the operation ends.
 * Calibration runs as a separate process, and a one-second DispatcherTimer polls it until it exits
 * or is cancelled. A reset runs synchronously and blocks until tabcal finishes. Window placement
 * is tied to MonitorConfiguration through ILocationUpdater.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Threading;
using Alsaren.Presentation.Controls.Primitives;
using Alsaren.Services.MessageService;
using Alsaren.Services.StorageVolumeService.Utilities;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Enums;
using Alsaren.Presentation.Shell.Startup;

namespace Alsaren.Presentation.Shell.SystemSettingModule
{
    /// <summary>
    /// TouchCalibrationDiagnosticWindow.xaml 的交互逻辑
    /// </summary>
    public partial class TouchCalibrationDiagnosticWindow : UiServiceAwareWindow, ILocationUpdater
    {
        /// <summary>
        /// Argument templates for tabcal, where {0} is replaced by the secondary monitor's Name to
        /// select the display.
        /// </summary>
        static string UserLinCal = "UserLinCal DeviceKind=touch DisplayID={0}";
        static string ClearCal = "ClearCal DeviceKind=touch DisplayID={0}";
        /// <summary>
        /// Fixed absolute path; if tabcal cannot be started from here, Execute shows the error and
        /// rethrows.
        /// </summary>
        static string TabCal = @"C:\Windows\System32\tabcal.exe";
        /// <summary>
        /// 用于维护屏蔽的按钮, 任何时刻只允许一个按钮被启用。
        /// </summary>
        List<Button> _commandButtons=new List<Button>();
        /// <summary>
        ///表示当前正被执行进的线程
        /// </summary>
        Process _activeProcess;
        /// <summary>
        /// Both commands stay null unless two monitors are configured, so on a single-monitor
        /// system the calibration and reset handlers do nothing.
        /// </summary>
        ProcessCommandInfo _calibrationCommand;
        ProcessCommandInfo _resetCalibrationCommand;
        /// <summary>
        /// 表示Touch诊断的执行情况, 以便运行结束时清理该实例。
        /// </summary>
        TouchDiagnosticWindow _touchDaignosticWindow;
        /// <summary>
        /// 监控 _activeProcess的退出消息
        /// </summary>
        DispatcherTimer _watchdog;
        public TouchCalibrationDiagnosticWindow()
        {
            InitializeComponent();
            MonitorConfiguration.AddWindow(this);
            // The combo box lists the primary monitor, and the secondary one only when it exists.
            var monitors = new List<MonitorInfo>();
            monitors.Add(MonitorConfiguration.PrimaryMonitor);
            if (MonitorConfiguration.SecondaryMonitor != null)
                monitors.Add(MonitorConfiguration.SecondaryMonitor);
            monitorsComboBox.ItemsSource = monitors;
            if (MonitorConfiguration.PrimaryMonitor != null && MonitorConfiguration.SecondaryMonitor != null)
            {
                // With two monitors, the secondary is preselected and both tabcal commands target
                // it by name; for a monitor named N, calibration gets "UserLinCal DeviceKind=touch
                // DisplayID=N".
                monitorsComboBox.SelectedItem = MonitorConfiguration.SecondaryMonitor;
                _calibrationCommand = new ProcessCommandInfo("Calibration", TabCal, 
                    string.Format(UserLinCal, MonitorConfiguration.SecondaryMonitor.Name));
                _resetCalibrationCommand = new ProcessCommandInfo("Reset", TabCal, 
                    string.Format(ClearCal, MonitorConfiguration.SecondaryMonitor.Name));
            }
            // Every button added here is subject to the one-enabled-button rule of
            // UpdateBtnEabled.
            _commandButtons.Add(btnCalibration);
            _commandButtons.Add(btnDaignostic);
            _commandButtons.Add(btnResetCalibration);
            _commandButtons.Add(btnMultidigimon);
            // At background priority with a 1000 ms interval, the exit check runs about once a
            // second while the dispatcher is otherwise idle; only OnCalibration starts the timer.
            _watchdog = new DispatcherTimer(DispatcherPriority.Background)
            {
                Interval = TimeSpan.FromMilliseconds(1000)
            };
            _watchdog.Tick+=OnCheckActiveProcss;
        }

        void ILocationUpdater.UpdateLocation()
        {
            var rect = System.Windows.Int32Rect.Empty;
            if (MonitorConfiguration.PrimaryMonitor != null)
            {
                rect = MonitorConfiguration.PrimaryMonitor.Bounds;
            }
            // Centres the window on the primary monitor. For example, bounds (1920,0,1920,1080)
            // with Width 800 give Left 1920+560=2480. With no primary monitor, the all-zero empty
            // rect gives Left -400.
            Left = rect.X + (rect.Width - Width) / 2;
            Top = rect.Y + (rect.Height - Height) / 2;
        }

        private void OnMultidigimon(object sender, RoutedEventArgs e)
        {
            // Maps the digitizer from the primary monitor to the combo box selection; the cast
            // yields null when nothing is selected, and the boolean out result is discarded.
            bool boolResult = false;
            Multidigimon.MapDigitizerToMonitor(MonitorConfiguration.PrimaryMonitor,monitorsComboBox.SelectedItem as
                MonitorInfo,out boolResult);
        
        }

        /// <summary>
        /// Toggles the touch grid. The first click opens it sized from the secondary monitor and
        /// locks the other buttons; the next click closes it and unlocks them. Without a secondary
        /// monitor, the first click does nothing.
        /// </summary>
        private void OnTestTouchScreen(object sender, RoutedEventArgs e)
        {
            if (_touchDaignosticWindow == null)
            {
                if (MonitorConfiguration.SecondaryMonitor!=null)
                {
                    var rect = MonitorConfiguration.SecondaryMonitor.Bounds;
                    // One test button per 50-pixel cell, using integer division: 1920x1080 bounds
                    // give 21 rows (1080/50) and 38 columns (1920/50).
                    var rows = rect.Height / 50;
                    var columns = rect.Width / 50;
                    _touchDaignosticWindow = new TouchDiagnosticWindow(rows, columns)
                    {
                        Owner = this
                    };
                    // Only this button stays enabled, because it now serves as the cancel control.
                    UpdateBtnEabled(btnDaignostic);
                    btnDaignostic.Content = string.Format("Cancel Test");
                    _touchDaignosticWindow.Show();
                }
            }
            else
            {
                // The finally block clears the reference and restores the buttons even if Close
                // throws.
                try
                {
                    _touchDaignosticWindow.Close();
                }
                finally
                {
                    if (_touchDaignosticWindow != null)
                    {
                        _touchDaignosticWindow = null;
                        UpdateBtnEabled(null);
                        btnDaignostic.Content = "Test";
                    }
                }
            }
        }

        /// <summary>
        /// Toggles calibration. When idle, it runs a blocking reset first, then starts the tabcal
        /// calibration without waiting and starts the watchdog. When a process is active, a second
        /// click kills it if it is still running and restores the buttons.
        /// </summary>
        private void OnCalibration(object sender, RoutedEventArgs e)
        {
            if (_activeProcess == null)
            {
                if (_calibrationCommand != null)
                {   //清除之前的
                    // Clears any earlier calibration and waits for that tabcal run to end, which
                    // leaves _activeProcess null again before the calibration process is assigned.
                    OnResetCalibration(null, null);
                    _activeProcess = Execute(_calibrationCommand);
                    // The caption now reads "Cancel Calibration" and this is the only enabled
                    // button, so the next click takes the cancel branch.
                    btnCalibration.Content=string.Format("Cancel {0}",_calibrationCommand.Name);
                    UpdateBtnEabled(btnCalibration);
                    // Stop followed by Start restarts the interval, so the first check comes a
                    // full second after launch.
                    _watchdog.Stop();
                    _watchdog.Start();


                }
            }
            else
            {
                // Polling ends here, and the cleanup then runs in this branch instead of in a
                // tick.
                _watchdog.Stop();
                //更改按钮的 样式。
                if (_activeProcess.HasExited == false)
                {
                    // Only a process that is still running is killed; one that ended between ticks
                    // needs only the cleanup below.
                    _activeProcess.Kill();
                }
                OnActiveProcessExited();
            }
        }
        /// <summary>
        /// Shared cleanup for both cancel and natural exit: it forgets the process, restores the
        /// button caption and re-enables all buttons. Only the calibration path reaches it, so
        /// _calibrationCommand is set.
        /// </summary>
        void OnActiveProcessExited()
        {
            _activeProcess = null;
            btnCalibration.Content=_calibrationCommand.Name;
            UpdateBtnEabled(null);
        }
        /// <summary>
        /// Timer tick that polls HasExited, since the process's Exited event is not used; on exit
        /// it stops the timer and runs the cleanup once.
        /// </summary>
        void OnCheckActiveProcss(object sender, EventArgs e)
        {
            if (_activeProcess != null)
            {
                if (_activeProcess.HasExited)
                {
                    _watchdog.Stop();
                    OnActiveProcessExited();
                }
            }
        }

        /// <summary>
        /// Runs the reset command synchronously on the UI thread, so the window is unresponsive
        /// until tabcal exits. It does nothing while another process is active or when there is no
        /// second monitor, and OnCalibration also calls it directly with null arguments.
        /// </summary>
        private void OnResetCalibration(object sender, RoutedEventArgs e)
        {
            if (_activeProcess == null && _resetCalibrationCommand != null)
            {
                UpdateBtnEabled(btnResetCalibration);
                try
                {
                    _activeProcess = Execute(_resetCalibrationCommand);
                    if (_activeProcess != null)
                    {
                        // Blocks until tabcal has finished clearing the calibration.
                        _activeProcess.WaitForExit();
                    }
                }
                catch (Exception)
                {
                    // Execute has already shown the failure to the user.
                }
                finally
                {
                    // The field is cleared whether the run succeeded, failed to start or threw, so
                    // later commands are not blocked.
                    _activeProcess = null;
                }
                UpdateBtnEabled(null);
            }
        }

        /// <summary>
        /// Stops polling and kills any running tabcal process before closing; an open touch grid
        /// closes along with this window because this window is its Owner.
        /// </summary>
        private void OnExitTool(object sender, RoutedEventArgs e)
        {
            _watchdog.Stop();
            if (_activeProcess != null)
            {
                if (_activeProcess.HasExited == false)
                {
                    _activeProcess.Kill();
                }
                _activeProcess = null;
            }
            Close();
        }
        /// <summary>
        /// Starts the command without waiting and returns the running process. On a start failure
        /// it shows a message box, owned by the application's main window and naming the command,
        /// then rethrows, so the caller receives the exception.
        /// </summary>
        Process Execute(ProcessCommandInfo processInfo)
        {
            try
            {
                var process = new Process
                {
                    StartInfo =
                    {
                        FileName = processInfo.FileName,
                        Arguments=processInfo.Arguments
                    }
                };
                process.Start();
                return process;
            }
            catch (Exception exp)
            {
                // For the Reset command, for example, the title is "Reset" and the text begins
                // "Failed to Reset.".
                string message = string.Format("Failed to {0}. \r\nPlease contact manufacture for support.\r\n{1}", processInfo.Name, exp.Message);
                ServiceManager.Instance.GetService<IMessageBoxService>().ShowMessageBox(processInfo.Name,message, MessageBoxButtonEnum.OK, true, App.Current.MainWindow);
                throw;
            }

           
        }
        /// <summary>
        /// Name and FileName are fixed at construction, while Arguments stays settable; Name also
        /// serves as the button caption and the message box title.
        /// </summary>
        class ProcessCommandInfo
        {
            public string Name { get; private set; }
            public string FileName { get; private set; }
            public string Arguments { get; set; }

            public ProcessCommandInfo(string name, string fileName, string arguments)
            {
                Name = name;
                FileName = fileName;
                Arguments = arguments;
            }
        }

        /// <summary>
        /// Passing null enables every command button. Passing a button enables it and disables all
        /// the others; for example, btnCalibration leaves btnDaignostic, btnResetCalibration and
        /// btnMultidigimon disabled.
        /// </summary>
        private void UpdateBtnEabled(Button onlyEnabledBtn)
        {
            if (onlyEnabledBtn == null)
            {
                foreach (Button item in _commandButtons)
                {
                    item.IsEnabled = true;
                }
            }
            else
            {
                onlyEnabledBtn.IsEnabled = true;
                foreach (Button item in _commandButtons)
                {
                    if (!object.Equals(item, onlyEnabledBtn))
                    { item.IsEnabled = false; }
                }
            }
        }
    }
}
