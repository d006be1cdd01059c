/*
 * Shows the free and total space of the drive that holds the image repository as a formatted
 * status string, and polls the free space while the panel is active. Activation changes reach
 * UpdateCheckDiskStatus through OnIsActiveChanged. That method reads the drive once through
 * DriveInfo, builds a DispatcherTimer on first use, runs one tick at once and starts the timer;
 * deactivation stops it. Each tick refreshes only AvailableSpace through the device manager, using
 * the root path that InitializDiskInfo stored. Any change to the space values or to the format
 * raises DiskCapacityStatus, which is rebuilt from DisplayFormat on every read.
 */
using System;
using System.IO;
using System.Windows.Threading;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Services.StorageVolumeService;

namespace Alsaren.Modules.ArchiveModule.View.Archive
{
    public class DiskStatusPanelViewModel : ActivableViewModel
    {
        private readonly IDeviceManager _deviceManager;
        private double _availableSpace;
        private double _totalSpace;
        private string _displayFormat;

        /// <summary>
        /// The text before the colon lists slash-separated titles, which GetDiskCapacityStatus maps
        /// in order to the placeholders {0}, {1} after it.
        /// </summary>
        private const string DefaultFormat = "Available/Total: ({0}G / {1}G)";

        private DispatcherTimer _diskMonitorTimer;
        private string _diskRootPath;
        private double _remainAdvisableSpace;

        /// <summary>
        /// The divisor is 1,024,000,000 bytes; 51,200,000,000 free bytes give 50.0 after rounding
        /// to one decimal.
        /// </summary>
        private const double BytesPerGb = 1024.0 * 1000 * 1000;

        public double AvailableSpace
        {
            get { return _availableSpace; }
            set
            {
                // Changes of 0.01 or less are ignored, while values rounded to one decimal differ
                // by at least 0.1. Only DiskCapacityStatus is notified, not this property itself.
                if (Math.Abs(_availableSpace - value) > 0.01)
                {
                    _availableSpace = value;
                    RaisePropertyChanged("DiskCapacityStatus");
                }
            }
        }

        public double TotalSpace
        {
            get { return _totalSpace; }
            set
            {
                if (Math.Abs(_totalSpace - value) > 0.01)
                {
                    _totalSpace = value;
                    RaisePropertyChanged("DiskCapacityStatus");
                }
            }
        }

        public string DisplayFormat
        {
            get { return _displayFormat; }
            set
            {
                if (_displayFormat != value)
                {
                    _displayFormat = value;
                    RaisePropertyChanged("DiskCapacityStatus");
                }
            }
        }

        /// <summary>
        /// Has no backing field, so the string is rebuilt from the current values and format each
        /// time a binding reads it.
        /// </summary>
        public string DiskCapacityStatus
        {
            get { return GetDiskCapacityStatus(); }
        }

        public DiskStatusPanelViewModel()
        {
            _deviceManager = ServiceManager.Instance.GetService<IDeviceManager>();
            var showDataStatus = ResourceManager.GetValue<bool>("DataDiskCapacityStatus", "ShowDataDiskStatusInArchive", false);
            // When the setting is off the format is empty, so UpdateCheckDiskStatus does nothing
            // and DiskCapacityStatus returns an empty string.
            DisplayFormat = showDataStatus ? ResourceManager.GetValue("DataDiskCapacityStatus", "DiskCapacityStringFormat", DefaultFormat) : string.Empty;
        }

        private void UpdateCheckDiskStatus()
        {
            if (_deviceManager != null && !string.IsNullOrEmpty(DisplayFormat))
            {
                if (IsActive)
                {
                    // If the drive cannot be resolved, this returns before the timer starts and
                    // before the log line is written.
                    if (!InitializDiskInfo())
                        return;

                    // The timer and its Tick subscription are created once and reused across
                    // activations, so the handler is attached a single time and the interval
                    // setting is read only once.
                    if (_diskMonitorTimer == null)
                    {
                        var interval = ResourceManager.GetValue<int>("DataDiskCapacityStatus", "MonitorDiskInterval", 5);
                        _diskMonitorTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(interval) };
                        _diskMonitorTimer.Tick += OnDiskMonitorTimerTick;
                    }

                    // An immediate tick shows a fresh value without waiting one interval.
                    OnDiskMonitorTimerTick(this, EventArgs.Empty);
                    _diskMonitorTimer.Start();
                }
                else
                {
                    if (_diskMonitorTimer != null)
                    {
                        _diskMonitorTimer.Stop();
                    }
                }

                Logger.WriteLineVerbose(string.Format("DiskCapacityTimer {0}", IsActive ? "Open" : "Stop"));
            }
        }

        private bool InitializDiskInfo()
        {
            var dataPath = ResourceManager.AppSettings("PathManager", "ImageRepository", @"d:\UltrasoundImages");
            // FileInfo turns the setting into a full path, so GetPathRoot yields "d:\" for the
            // default, and a relative path resolves against the current directory.
            var fi = new FileInfo(dataPath);
            _diskRootPath = Path.GetPathRoot(fi.FullName);
            if (string.IsNullOrEmpty(_diskRootPath))
                return false;

            _remainAdvisableSpace = ResourceManager.GetValue<double>("DiskSpace", "MinDiskFreeSpace", 10);
            var computerDrivers = DriveInfo.GetDrives();
            foreach (var drive in computerDrivers)
            {
                // The match ignores case, so "d:\" matches a drive named "D:\". If no drive
                // matches, this returns false and the timer is not started.
                if (_diskRootPath.Equals(drive.RootDirectory.Name, StringComparison.CurrentCultureIgnoreCase))
                {
                    AvailableSpace = Math.Round(drive.AvailableFreeSpace/BytesPerGb, 1);
                    TotalSpace = Math.Round(drive.TotalSize/BytesPerGb, 1);
                    return true;
                }
            }
            return false;
        }

        private void OnDiskMonitorTimerTick(object sender, EventArgs eventArgs)
        {
            // Only free space is polled; TotalSpace keeps the value read in InitializDiskInfo.
            AvailableSpace = Math.Round(_deviceManager.GetAvailableFreeBytes(_diskRootPath) / BytesPerGb, 1);
        }

        /// <summary>
        /// Needs exactly one colon and a non-empty prefix. The prefix is trimmed and split on '/'.
        /// Each title is replaced in the whole string by its translation, and the matching value
        /// fills the parameter at that title's index. For the default with Available 50.3 and Total
        /// 200, the untranslated result is "Available/Total: (50.3G / 200G)". Unknown titles leave
        /// a null parameter, which string.Format prints as empty.
        /// </summary>
        private string GetDiskCapacityStatus()
        {
            if (string.IsNullOrEmpty(DisplayFormat))
                return string.Empty;
            var src = DisplayFormat;
            var splitResult = src.Split(':');
            if (splitResult.Length != 2 || string.IsNullOrEmpty(splitResult[0]))
                return string.Empty;
            var titles = splitResult[0].Trim().Split('/');
            var parameters = new object[titles.Length];
            for (int i = 0; i < titles.Length; i++)
            {
                // The switch below uses the untranslated title, so the translation does not affect
                // which value is chosen.
                src = src.Replace(titles[i], titles[i].Translate(true, false));
                switch (titles[i])
                {
                    case "Available":
                        parameters[i] = AvailableSpace;
                        break;
                    case "Used":
                        // Derived rather than read: Total 200 and Available 50.3 give Used 149.7,
                        // without rounding it again.
                        parameters[i] = TotalSpace - AvailableSpace;
                        break;
                    case "Total":
                        parameters[i] = TotalSpace;
                        break;
                }
            }
            return string.Format(src, parameters);
        }

        protected override void OnIsActiveChanged()
        {
            base.OnIsActiveChanged();
            // Runs after the base handler so that IsActive already holds the new state.
            UpdateCheckDiskStatus();
        }
    }
}
