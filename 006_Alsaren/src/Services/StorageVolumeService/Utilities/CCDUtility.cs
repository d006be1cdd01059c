using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Interfaces;
using Alsaren.Infrastructure.DataTypes;
using Alsaren.Infrastructure.Collections;
using System.Threading;
using Alsaren.Models.Base;
using System.Windows.Threading;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Models.Base.Utilities;
using Alsaren.Models.Base.ParamMetas;

namespace Alsaren.Services.StorageVolumeService.Utilities
{
    public class CCDUtility
    {
        /// <summary>
        /// Compared with DisplayConfigPathInfo.flags to find the active path of a target;
        /// CorrectDisplaySource writes it to turn a path on and writes 0 to turn one off.
        /// </summary>
        private const int PathActive = 1;
        /// <summary>
        /// Shared sentinel with two meanings: "no display source" in DisplaySetting.DisplayIndex
        /// and WithThirdMonitorDisplayIndex, and "no mode entry" in a path's modeInfoIdx. Because
        /// it is uint.MaxValue it is never smaller than the mode array length, so the bound check
        /// in IdentifyMonitorDevices rejects it.
        /// </summary>
        private const uint IndexInvalid = uint.MaxValue;
        private const SdcFlags ApplyAndSave = SdcFlags.UseSuppliedDisplayConfig | SdcFlags.Apply | SdcFlags.SaveToDatabase | SdcFlags.AllowChanges;

        [DllImport("User32.dll")]
        private static extern StatusCode SetDisplayConfig(uint numPathArrayElements, [In] DisplayConfigPathInfo[] pathArray, uint numModeInfoArrayElements, [In] DisplayConfigModeInfo[] modeInfoArray, SdcFlags flags);
        [DllImport("user32.dll")]
        private static extern StatusCode GetDisplayConfigBufferSizes(QueryDisplayFlags flags, out uint pathCount, out uint modeCount);

        [DllImport("user32.dll")]
        private static extern StatusCode QueryDisplayConfig(QueryDisplayFlags flags,
            ref uint pathCount,
            [Out] DisplayConfigPathInfo[] pathInfos,
            ref uint modeCount,
            [Out] DisplayConfigModeInfo[] modeInfos,
            IntPtr topologyId = default(IntPtr));

        [DllImport("User32.dll")]
        private static extern StatusCode QueryDisplayConfig(
            QueryDisplayFlags flags,
            ref uint numPathArrayElements,
            [Out]DisplayConfigPathInfo[] pathInfos,
            ref uint modeInfoArrayElements,
            [Out] DisplayConfigModeInfo[] modeInfos,
            out DisplayConfigTopologyId topologyId);

        [DllImport("user32.dll")]
        private static extern StatusCode DisplayConfigGetDeviceInfo(
            ref DisplayconfigTargetDeviceName deviceName);

        [DllImport("user32.dll")]
        private static extern StatusCode DisplayConfigGetDeviceInfo(
            ref DisplayconfigSourceDeviceName deviceName);


        [DllImport("user32.dll")]
        private static extern StatusCode DisplayConfigGetDeviceInfo(
            ref DisplayconfigTargetPreferredMode preferredMode
            );

        /// <summary>
        /// Raised through _delayRaiseUpdateAction after display changes settle, not directly from
        /// the system callback.
        /// </summary>
        public event EventHandler DisplaySettingsChanged;

        /// <summary>
        /// Path array from the last query. MonitorDevice.ActivePathIndex and AvailableDisplayPaths
        /// hold indexes into this array, so they stay valid only until the next
        /// DownloadDisplayConfig replaces it. The correction methods edit its entries in place
        /// before uploading.
        /// </summary>
        private DisplayConfigPathInfo[] _displayPaths;
        /// <summary>
        /// Mode array from the last query, indexed by a path's sourceInfo.modeInfoIdx; the
        /// correction methods change positions and sizes here before uploading.
        /// </summary>
        private DisplayConfigModeInfo[] _displayModes;

        /// <summary>
        /// Monitors found by the last query, looked up by device id. After AssignPreferSettings the
        /// main monitor is first and the touch monitor second, and the verify and correct loops
        /// depend on that order for the remaining monitors.
        /// </summary>
        private readonly NamedList<MonitorDevice> _monitorDevices;

        /// <summary>
        /// Per monitor role, the preferred settings keyed by device id; a role's base entry is
        /// found under "IDENTITY" and is the fallback for devices without their own entry.
        /// </summary>
        private readonly Dictionary<MonitorType, NamedList<DisplaySetting>> _monitorsDefinition;
        /// <summary>
        /// Per role, the width and height from that role's configuration section;
        /// DebugIdentifyMonitors compares device resolutions against it to guess roles.
        /// </summary>
        private readonly Dictionary<MonitorType, Int32Size> _preferResolutions;
        /// <summary>
        /// Device id to role, built from every role's settings list; a device id that is not here
        /// is treated as MonitorType.Unknow when monitors are identified.
        /// </summary>
        private readonly Dictionary<string, MonitorType> _monitorTypeMapping;
        private readonly NamedList<uint, DisplaySource> _displaySources;
        /// <summary>
        /// Per role, the device ids listed under AvailableDevices in the user file;
        /// LoadUserDefinedSettings keeps each id under the first role that claims it.
        /// </summary>
        private readonly Dictionary<MonitorType, List<string>> _userDefinedMonitors;
        /// <summary>
        /// Per role, the device ids listed under AvailableDevices in the configuration before user
        /// additions; UserAdjust compares against this to decide whether an override must be
        /// written.
        /// </summary>
        private readonly Dictionary<MonitorType, List<string>> _preDefinedMonitors;
        /// <summary>
        /// Sections parsed from the user file, section name to key to value; LoadDisplaySetting
        /// applies them after the configuration values, so user values win.
        /// </summary>
        private readonly Dictionary<string, Dictionary<string, string>> _userDefinedSections;
        private string _userDefinedFile;


        /// <summary>
        /// True only after a query and the full identify, assign and verify pass succeeded;
        /// ChangeResolution, the Correct methods and UserAdjust do nothing while it is false.
        /// </summary>
        private bool _isQueried = false;
        /// <summary>
        /// Set by VerifyDisplaySettings: every monitor of known role sits on its preferred display
        /// source.
        /// </summary>
        private bool _isDisplaySourceCorrectly = false;
        /// <summary>
        /// Set by VerifyDisplaySettings: position, size and rotation match the layout rule; it is
        /// only evaluated once the source check has passed.
        /// </summary>
        private bool _isDisplaySettingCorrectly = false;

        /// <summary>
        /// When true, verification is skipped and roles are guessed from resolutions instead of
        /// being corrected.
        /// </summary>
        private bool _debugMode = false;

        /// <summary>
        /// The open update scope, shared by nested LockOnUpdating calls; null when no scope is
        /// open.
        /// </summary>
        private UpdatedLocker _locker;
        /// <summary>
        /// Fallback resolution used when a requested video-output resolution cannot be set.
        /// </summary>
        private Int32Size _minResolution = new Int32Size(800, 600);

        /// <summary>
        /// Paused around every upload of this class's own configuration, so the display-change
        /// events it triggers are not treated as external changes.
        /// </summary>
        private ProcessingBreaker _updateBreaker;
        #region Public Property/Method

        public INamedList<MonitorDevice> MonitorDevices
        {
            get { return _monitorDevices; }
        }

        public bool IsCorrectly
        {
            get
            {
                // The touch monitor is required only outside debug mode; both verification flags
                // must also be set, so a missing main monitor or a failed query always yields
                // false.
                return MainMonitorDevice != null 
                    && (_debugMode || TouchMonitorDevice != null) 
                    && _isDisplaySettingCorrectly
                    && _isDisplaySourceCorrectly;
            }
        }

        internal MonitorDevice MainMonitorDevice
        {
            // The first device with the MainMonitor role; after AssignPreferSettings that is the
            // head of the list.
            get { return _monitorDevices.FirstOrDefault(x => x.MonitorType == MonitorType.MainMonitor); }
        }

        internal MonitorDevice TouchMonitorDevice
        {
            get { return _monitorDevices.FirstOrDefault(x => x.MonitorType == MonitorType.TouchMonitor); }
        }
        #endregion

        #region Public Class

        /// <summary>
        /// A display source found while scanning paths. Its NamedList key is the numeric source id,
        /// so TryGetItem(sourceInfo.id) finds it, and its DisplayDeviceName is the GDI device name
        /// that the source-name request returned.
        /// </summary>
        private class DisplaySource : INamedObject<uint>
        {
            public uint Id { get; private set; }
            public string DisplayDeviceName { get; private set; }
            uint INamedObject<uint>.Name
            {
                get { return this.Id; }
            }

            public DisplaySource(uint id, string displayDeviceName)
            {
                this.Id = id;
                this.DisplayDeviceName = displayDeviceName;
            }
        }
        #endregion

        /// <summary>
        /// Creates only empty containers and zero-length arrays; nothing is read or queried until
        /// Initialize runs.
        /// </summary>
        public CCDUtility()
        {
            _monitorsDefinition = new Dictionary<MonitorType, NamedList<DisplaySetting>>();
            _userDefinedSections = new Dictionary<string, Dictionary<string, string>>();
            _monitorTypeMapping = new Dictionary<string, MonitorType>();
            _preferResolutions = new Dictionary<MonitorType, Int32Size>();
            _monitorDevices = new NamedList<MonitorDevice>();
            _displaySources = new NamedList<uint, DisplaySource>();

            _displayPaths = new DisplayConfigPathInfo[0];
            _displayModes = new DisplayConfigModeInfo[0];

            _userDefinedMonitors = new Dictionary<MonitorType, List<string>>();
            _preDefinedMonitors = new Dictionary<MonitorType, List<string>>();

            _updateBreaker = new ProcessingBreaker();

        }
        bool _isInitialized;

        DelayAction _delayRaiseUpdateAction;
        /// <summary>
        /// The order matters: settings are read first because LoadPreferSettings needs
        /// _userDefinedFile, and the first identify pass needs _debugMode and the role mapping.
        /// Calling it twice does nothing until Terminate clears the flag.
        /// </summary>
        internal void Initialize()
        {
            if (!_isInitialized)
            {
                // Debug mode is on whenever the ReadDongle setting holds anything other than "1";
                // the default "1" means it is off when the setting is missing.
                _debugMode = ResourceManager.AppSettings("FactoryDebug", "ReadDongle", "1") != "1";
                _userDefinedFile = ResourceManager.GetValue<string>("PathManager", "UserDefinedMonitorSetting", "d:\\monitorsettings.ini");
                var preferResolution = ResourceManager.GetValue<string>("VideoOutput", "MinPelsResolution", "800x600");
                // Parses "WIDTHxHEIGHT"; for example "1024x768" becomes 1024 by 768, while an
                // unparsable value keeps the 800 by 600 default.
                _minResolution = ConvertToInt32Size(preferResolution, _minResolution);

                // The delay length comes from the WaitForDisplaySettingAdjust setting, and
                // OnDisplaySettingsChanged runs at Normal dispatcher priority, so subscribers see
                // the event through this DelayAction rather than on the system callback.
                _delayRaiseUpdateAction = new DelayAction(
                    ResourceManager.GetValue<int>("FactoryDebug", "WaitForDisplaySettingAdjust", 1000),
                    DispatcherPriority.Normal,
                    () => OnDisplaySettingsChanged());
                // Subscribed before the first identify pass, so changes made by that pass's own
                // corrections also reach the handler.
                Microsoft.Win32.SystemEvents.DisplaySettingsChanged += OnDisplaySettingChanged;
                LoadPreferSettings();
                IdentifyAndVerifyDispalyConfig();

                _isInitialized = true;
            }
        }
        /// <summary>
        /// Only unsubscribes from the system event; the loaded preferences and the monitor list
        /// stay as they are, and Initialize may run again afterwards.
        /// </summary>
        internal void Terminate()
        {
            if (_isInitialized)
            {
                Microsoft.Win32.SystemEvents.DisplaySettingsChanged -= OnDisplaySettingChanged;
                _isInitialized = false;
            }
        }

        /// <summary>
        /// Not paused: re-identify inside a scope; because that scope is open, the modified flag is
        /// set and the outermost Dispose raises one delayed update. Paused, because this class is
        /// applying a change itself: no re-query; inside an open scope the update is only marked,
        /// otherwise it is raised immediately.
        /// </summary>
        private void OnDisplaySettingChanged(object sender, EventArgs e)
        {
            if (!_updateBreaker.Paused)
            {
                using (this.LockOnUpdating())
                {
                    this.IdentifyAndVerifyDispalyConfig();
                    // Inside the using block the locker always exists with a counter of at least
                    // 1, so this branch marks the scope as modified.
                    if (_locker != null && _locker.Counter > 0)
                    {
                        _locker.IsModifed = true;
                    }
                }
            }
            else
            {
                // Marking instead of raising lets an outer scope that is still running emit a
                // single update when it ends.
                if (_locker != null && _locker.Counter > 0)
                {
                    _locker.IsModifed = true;
                }
                else
                    this.RaiseUpdate();
            }
        }

        /// <summary>
        /// Goes through the DelayAction, so the event reaches subscribers later on the dispatcher
        /// instead of synchronously.
        /// </summary>
        private void RaiseUpdate()
        {
            _delayRaiseUpdateAction.BeginInvoke();
        }

        /// <summary>
        /// Downloads the configuration and, if the result is not correct, runs the correction path
        /// for the current mode, all in one update scope. AutoAdjust may download again, so the
        /// monitor list that gets logged after the scope closes reflects the final state.
        /// </summary>
        private void IdentifyAndVerifyDispalyConfig()
        {
            using (this.LockOnUpdating())
            {
                DownloadDisplayConfig();
                if (!IsCorrectly)
                {
                    if (!_debugMode)
                    {
                        AutoAdjust();
                    }
                    else
                    {
                        DebugAutoAdjust();
                    }
                }
            }
            Logger.ForceWriteLine("Refreshed {0} Monitor devices:", MonitorDevices.Count);
            foreach (var monitor in MonitorDevices)
            {
                Logger.ForceWriteLine("\t{0}", monitor);
            }
        }

        /// <summary>
        /// Resets all cached state before querying, so a failed query leaves an empty monitor list,
        /// both flags false and _isQueried false. The steps must run in order: identification
        /// supplies roles, assignment needs those roles and the device count, and verification
        /// needs the preferred settings.
        /// </summary>
        private void DownloadDisplayConfig()
        {
            _isQueried = false;

            _monitorDevices.Clear();
            _displaySources.Clear();
            _displayPaths = new DisplayConfigPathInfo[0];
            _displayModes = new DisplayConfigModeInfo[0];
            _isDisplaySourceCorrectly = false;
            _isDisplaySettingCorrectly = false;
            // QDC_ALL_PATHS includes inactive paths, which lets AvailableDisplayPaths record every
            // source each monitor could be driven from, not only the one in use.
            var result = QueryDisplayConfig(QueryDisplayFlags.QDC_ALL_PATHS, ref _displayPaths, ref _displayModes);
            if (result)
            {
                IdentifyMonitorDevices();
                AssignPreferSettings();
                VerifyDisplaySettings();
                _isQueried = true;
            }
        }

        /// <summary>
        /// An all-paths query lists a target once per possible source, so one MonitorDevice is
        /// created per device id and each further path only adds its source-to-path mapping. A
        /// failure on one path is logged and the rest are still processed.
        /// </summary>
        private void IdentifyMonitorDevices()
        {
            for (int i = 0; i < _displayPaths.Length; i++)
            {
                try
                {
                    var displayPath = _displayPaths[i];
                    var targetInfo = displayPath.targetInfo;
                    MonitorDevice monitor = null;
                    // Paths to unavailable targets are skipped entirely, so such monitors never
                    // appear in the list.
                    if (targetInfo.targetAvailable)
                    {
                        var targetDeviceName = GetTargetDeviceName(targetInfo.adapterId, targetInfo.id);
                        // The id derived from the target name is the lookup key, and it is what
                        // the role mapping and the user file refer to.
                        var deviceId = MonitorDevice.ParseDeviceId(targetDeviceName);
                        monitor = _monitorDevices.TryGetItem(deviceId);
                        if (monitor == null)
                        {
                            MonitorType monitorType;
                            if (!_monitorTypeMapping.TryGetValue(deviceId, out monitorType))
                                monitorType = MonitorType.Unknow;
                            
                            // The in-use flag is taken from the target status bits of the first
                            // path seen for this device.
                            var status = (targetInfo.statusFlags & DisplayConfigTargetStatus.InUse) != 0;
                            DisplayconfigTargetPreferredMode preferredMode = GetTargetPreferredMode(targetInfo.adapterId, targetInfo.id);
                            monitor = new MonitorDevice(targetDeviceName,
                                status,
                                monitorType,
                                new Int32Size((int)preferredMode.width, (int)preferredMode.height) );
                            _monitorDevices.Add(monitor);
                            // Starts with the invalid display index; it is replaced only if an
                            // active path with a valid mode is found, so a monitor of known role
                            // without an active source fails the source check.
                            monitor.CurrentSetting = new DisplaySetting() { DisplayIndex = IndexInvalid, MonitorType = monitorType };
                        }
                        var sourceInfo = displayPath.sourceInfo;

                        var displaySource = _displaySources.TryGetItem(sourceInfo.id);
                        if (displaySource == null)
                        {
                            var displayDeviceName = GetSourceDeviceName(sourceInfo.adapterId, sourceInfo.id);
                            displaySource = new DisplaySource(sourceInfo.id, displayDeviceName.viewGdiDeviceName);
                            _displaySources.Add(displaySource);
                        }
                        // Maps source id to path index; a target listed in paths 3 and 7 for
                        // sources 0 and 1 ends up with {0: 3, 1: 7}, which CorrectDisplaySource
                        // uses to switch sources.
                        monitor.AvailableDisplayPaths[sourceInfo.id] = i;

                        if (displayPath.flags == PathActive)
                        {
                            // An invalid mode index (uint.MaxValue) is never below the array
                            // length, so active paths without a source mode leave the placeholder
                            // setting in place.
                            if (displayPath.sourceInfo.modeInfoIdx < _displayModes.Length)
                            {
                                monitor.ActivePathIndex = i;
                                var mode = _displayModes[displayPath.sourceInfo.modeInfoIdx];
                                monitor.DisplaySourceName = displaySource.DisplayDeviceName;
                                var sm = mode.modeInfo.sourceMode;
                                var width = sm.width;
                                var height = sm.height;
                                // For portrait rotations the source mode size is swapped before
                                // storing, so a 1080 by 1920 source mode is recorded as 1920 by
                                // 1080. CorrectMonitorDisplaySetting applies the same swap when
                                // writing back, so the two directions match.
                                if (targetInfo.rotation == DisplayconfigRotation.Portrait
                                    || targetInfo.rotation == DisplayconfigRotation.InvertedPortrait)
                                {
                                    width = sm.height;
                                    height = sm.width;
                                }
                                monitor.CurrentSetting = new DisplaySetting()
                                {
                                    Width = width,
                                    Height = height,
                                    Left = sm.position.x,
                                    Top = sm.position.y,
                                    Rotation = targetInfo.rotation,
                                    DisplayIndex = displaySource.Id,
                                    MonitorType = monitor.MonitorType
                                };
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.WriteLineError("Failed parse DisplayConfigPathInfo at {0}!ex:{1}", i, ex);
                }
            }
        }

        /// <summary>
        /// Reorders the list so the main monitor comes first and the touch monitor second, then
        /// gives each monitor a distinct display index from 0 to count minus 1. For example, with
        /// three monitors the main monitor takes its preferred 0; the touch monitor takes its
        /// WithThirdMonitorDisplayIndex, say 2, because more than two monitors are present; and the
        /// third monitor gets the remaining 1.
        /// </summary>
        private void AssignPreferSettings()
        {
            var touchMonitor = _monitorDevices.FirstOrDefault(x => x.MonitorType == MonitorType.TouchMonitor);
            var mainMonitor = _monitorDevices.FirstOrDefault(x => x.MonitorType == MonitorType.MainMonitor);
            if (touchMonitor != null)
            {
                // Touch is moved to the front first and main after it, which leaves main at
                // position 0 and touch at position 1.
                _monitorDevices.Remove(touchMonitor);
                _monitorDevices.Insert(0, touchMonitor);
            }

            if (mainMonitor != null)
            {
                _monitorDevices.Remove(mainMonitor);
                _monitorDevices.Insert(0, mainMonitor);
            }

            // The pool of free display indexes has one entry per monitor, so every monitor can
            // receive a distinct index.
            List<uint> displayIndexes = new List<uint>();
            for (uint counter = 0; counter < _monitorDevices.Count; counter++)
            {
                displayIndexes.Add(counter);
            }
            foreach (var monitor in MonitorDevices)
            {
                // Monitors whose role has no settings list keep the identity setting.
                DisplaySetting preferSetting = DisplaySetting.IDENTITY;
                NamedList<DisplaySetting> settings;
                // The lowest index still free is the fallback when the preferred index is already
                // taken or out of range.
                uint displayIndex = displayIndexes.FirstOrDefault();
                if (_monitorsDefinition.TryGetValue(monitor.MonitorType, out settings))
                {
                    if (settings.ContainsKey(monitor.Id))
                    {
                        preferSetting = settings[monitor.Id];
                    }
                    else
                    {
                        // A device without its own entry falls back to the role's base entry named
                        // "IDENTITY".
                        preferSetting = settings.TryGetItem("IDENTITY");
                    }
                }

                // The preferred index is honoured only while it is still free, so earlier monitors
                // in the list, main first, win any conflict.
                if (displayIndexes.Contains(preferSetting.DisplayIndex))
                {
                    displayIndex = preferSetting.DisplayIndex;
                }
                // With more than two monitors the touch monitor may use its alternative index,
                // provided that index is still free.
                if (monitor.MonitorType == MonitorType.TouchMonitor
                    && MonitorDevices.Count > 2
                    && displayIndexes.Contains(preferSetting.WithThirdMonitorDisplayIndex))
                {
                    displayIndex = preferSetting.WithThirdMonitorDisplayIndex;
                }
                preferSetting.DisplayIndex = displayIndex;

                // Removing the chosen index keeps any two monitors from sharing a source index.
                displayIndexes.Remove(displayIndex);
                monitor.PreferSetting = preferSetting;
            }
        }

        /// <summary>
        /// A two-stage check. In the first stage every monitor of known role must sit on its
        /// preferred source. In the second stage the main monitor must be at (0,0) with its
        /// preferred size and rotation, the touch monitor directly below it, and the rest side by
        /// side to the right. Debug mode sets both flags without checking anything.
        /// </summary>
        private void VerifyDisplaySettings()
        {
            if (_debugMode)
            {
                _isDisplaySourceCorrectly = true;
                _isDisplaySettingCorrectly = true;
                return;
            }
            bool outCorrectly = false;
            foreach (var monitor in _monitorDevices)
            {
                if (CheckNeedAdjustDisplaySourceIndex(monitor.CurrentSetting, monitor.PreferSetting))
                {
                    outCorrectly = true;
                }
            }
            // Any source mismatch fails both flags at once, because positions cannot be judged on
            // the wrong sources.
            _isDisplaySourceCorrectly = !outCorrectly;

            if (!_isDisplaySourceCorrectly)
            {
                _isDisplaySettingCorrectly = false;
                return;
            }

            var monitors = new List<MonitorDevice>(_monitorDevices);
            var mainMonitor = monitors.FirstOrDefault(x => x.MonitorType == MonitorType.MainMonitor);
            {
                // A missing main monitor alone makes the settings incorrect.
                outCorrectly = mainMonitor == null;
            }
            if (!outCorrectly)
            {
                monitors.Remove(mainMonitor);
                // The main monitor is expected at the origin with its preferred size and rotation.
                var position = mainMonitor.PreferSetting;
                position.Left = 0;
                position.Top = 0;
                if (CheckNeedAdjustDisplaySetting(mainMonitor.CurrentSetting, position))
                {
                    Logger.ForceWriteLine("MainMonitor Current setting inCorrect:{0} \tprefer:{1}", mainMonitor.CurrentSetting, position);
                    outCorrectly = true;
                }
            }
            if (!outCorrectly)
            {
                var touchMonitor = monitors.FirstOrDefault(x => x.MonitorType == MonitorType.TouchMonitor);
                if (touchMonitor != null)
                {
                    monitors.Remove(touchMonitor);
                    var position = touchMonitor.PreferSetting;
                    position.Left = 0;
                    // The touch monitor is expected below the main monitor; with a preferred main
                    // height of 1080 it must sit at (0,1080).
                    position.Top = (int)mainMonitor.PreferSetting.Height;
                    if (CheckNeedAdjustDisplaySetting(touchMonitor.CurrentSetting, position))
                    {
                        Logger.ForceWriteLine("touchMonitor Current setting inCorrect:{0} \tprefer:{1}", touchMonitor.CurrentSetting, position);
                        outCorrectly = true;
                    }
                }
            }
            if (!outCorrectly)
            {
                // The remaining monitors are laid out left to right in list order, starting at the
                // main monitor's preferred width, and each advances the next x by its own current
                // source-mode width. With a main width of 1920 and a third monitor 1280 wide, that
                // monitor must be at (1920,0) and a fourth at (3200,0).
                POINTL position = new POINTL() { x = (int)mainMonitor.PreferSetting.Width, y = 0 };
                foreach (var monitor in monitors)
                {
                    try
                    {
                        // If looking up the active path or mode throws, the error is logged and
                        // that monitor neither fails the check nor advances the x position.
                        var displayPath = _displayPaths[monitor.ActivePathIndex];
                        uint modeInfoIndex = displayPath.sourceInfo.modeInfoIdx;
                        if (monitor.CurrentSetting.Left != position.x
                            || monitor.CurrentSetting.Top != position.y)
                        {
                            outCorrectly = true;
                            break;
                        }

                        position.x += (int)_displayModes[modeInfoIndex].modeInfo.sourceMode.width;
                    }
                    catch (Exception ex)
                    {
                        Logger.WriteLineError("Failed verify monitor :{0} position!ex:{1}", monitor.Id, ex);
                    }
                }
            }
            _isDisplaySettingCorrectly = !outCorrectly;
        }

        #region Correcting

        /// <summary>
        /// Sources are fixed first and the configuration is downloaded again, because
        /// SetDisplayConfig changes which paths are active and the cached path indexes become
        /// stale. Positions are corrected only once the sources are correct, and then downloaded
        /// once more.
        /// </summary>
        private void AutoAdjust()
        {
            if (!_isDisplaySourceCorrectly)
            {
                if (CorrectDisplaySource())
                {
                    DownloadDisplayConfig();
                }
            }

            if (_isDisplaySourceCorrectly && !_isDisplaySettingCorrectly)
            {
                if (CorrectDisplaySettings())
                {
                    DownloadDisplayConfig();
                }
            }
        }

        /// <summary>
        /// In debug mode, roles are guessed only for those that are still empty, and both flags are
        /// then set to true, so no configuration is uploaded.
        /// </summary>
        private void DebugAutoAdjust()
        {
            MonitorDevice maybeMainMonitor, maybeTouchMonitor;
            this.DebugIdentifyMonitors(out maybeMainMonitor, out maybeTouchMonitor, true);

            if (MainMonitorDevice == null)
            {
                if (maybeMainMonitor != null)
                {
                    maybeMainMonitor.UpdateMonitorType(MonitorType.MainMonitor);
                }
            }
            if (TouchMonitorDevice == null)
            {
                if (maybeTouchMonitor != null)
                {
                    maybeTouchMonitor.UpdateMonitorType(MonitorType.TouchMonitor);
                }
            }
            _isDisplaySettingCorrectly = _isDisplaySourceCorrectly = true;
        }

        /// <summary>
        /// For each role, picks an exact resolution match first, then a nearby one, then the
        /// largest. The main candidate is removed before choosing the touch monitor, so both roles
        /// cannot land on the same device. With useMaxAsMainMonitor set, the fallback for both
        /// roles is the largest remaining device rather than the nearest.
        /// </summary>
        private void DebugIdentifyMonitors(out MonitorDevice mainMonitor, out MonitorDevice touchMonitor, bool useMaxAsMainMonitor = false)
        {
            var devices = new List<MonitorDevice>(MonitorDevices);
            Int32Size mainPreferResolution;
            if (!_preferResolutions.TryGetValue(MonitorType.MainMonitor, out mainPreferResolution))
            {
                // A role without a configured resolution is compared against an empty size, so in
                // practice only the largest-device fallback can pick it.
                mainPreferResolution = Int32Size.Empty;
            }
            Int32Size touchPreferResolution;
            if (!_preferResolutions.TryGetValue(MonitorType.TouchMonitor, out touchPreferResolution))
            {
                touchPreferResolution = Int32Size.Empty;
            }

            MonitorDevice almostEqualMonitor, maxResolutionMonitor;
            FindMonitor(devices, mainPreferResolution, out mainMonitor, out almostEqualMonitor, out maxResolutionMonitor);
            if (mainMonitor == null)
            {
                mainMonitor = useMaxAsMainMonitor ? maxResolutionMonitor : (almostEqualMonitor ?? maxResolutionMonitor);
            }

            devices.Remove(mainMonitor);
            FindMonitor(devices, touchPreferResolution, out touchMonitor, out almostEqualMonitor, out maxResolutionMonitor);
            if (touchMonitor == null)
            {
                touchMonitor = useMaxAsMainMonitor ? maxResolutionMonitor : (almostEqualMonitor ?? maxResolutionMonitor);
            }
        }
        /// <summary>
        /// A single pass over the candidates. The exact match is the last device whose preferred
        /// resolution equals the target. The largest uses NotLessThan, so on ties the later device
        /// wins. The nearest must have a width-plus-height distance strictly below precision, which
        /// starts at 20 and tightens with each better candidate.
        /// </summary>
        private void FindMonitor(List<MonitorDevice> monitors, Int32Size preferResolution, out MonitorDevice monitor, out MonitorDevice almostEqualMonitor, out MonitorDevice maxResolutionMonitor, int precision = 20)
        {
            monitor = null;
            almostEqualMonitor = null;
            maxResolutionMonitor = null;
            Int32Size maxResolution = new Int32Size();
            foreach (var MonitorDevice in monitors)
            {
                var currentResolution = MonitorDevice.PreferResolution;
                if (currentResolution == preferResolution)
                {
                    monitor = MonitorDevice;
                }
                if (NumericTools.NotLessThan(currentResolution, maxResolution))
                {
                    maxResolution = currentResolution;
                    maxResolutionMonitor = MonitorDevice;
                }

                // For a target of 1920 by 1080, a 1920 by 1090 device scores 10 and counts as
                // near, while a 1920 by 1200 device scores 120 and does not.
                int currentPrecision = Math.Abs(currentResolution.Width - preferResolution.Width) + Math.Abs(currentResolution.Height - preferResolution.Height);
                if (currentPrecision < precision)
                {
                    precision = currentPrecision;
                    almostEqualMonitor = MonitorDevice;
                }
            }
        }

        /// <summary>
        /// Works only on a correct configuration, and chooses among monitors that are neither main
        /// nor touch, taking the first by default. When there are several and the
        /// VideoOutputAdapter system setting is "External", a USB-connected one is preferred. The
        /// chosen monitor's resolution is then changed if needed, falling back to the minimum
        /// resolution when the requested one fails.
        /// </summary>
        internal MonitorDevice TryGetVideoOutputMonitorDevice(Int32Size resolution)
        {
            MonitorDevice monitor = null;
            if (this.IsCorrectly)
            {
                var additions = new List<MonitorDevice>(MonitorDevices);
                additions.Remove(this.MainMonitorDevice);
                additions.Remove(this.TouchMonitorDevice);
                if (additions.Count >= 1)
                {
                    monitor = additions.FirstOrDefault();
                    if (additions.Count > 1)
                    {
                        var settings = ServiceManager.Instance.GetService<ISystemSettingValues>();
                        if (settings != null)
                        {
                            string preferAdapter = settings.GetParameterValue("VideoOutputAdapter");
                            if (string.Equals(preferAdapter, "External", StringComparison.InvariantCultureIgnoreCase))
                            {
                                var externalMonitor = additions.FirstOrDefault(x => x.Connector == VideoOutputTechnology.USB);
                                if (externalMonitor != null)
                                {
                                    monitor = externalMonitor;
                                    Logger.ForceWriteLine("Use external(USB-VGA) video output adapter.");
                                }
                            }
                        }
                    }
                }
                if (monitor != null)
                {
                    // Pausing keeps the display-change events caused by the resolution change from
                    // re-identifying in the middle of the operation.
                    using (this._updateBreaker.PauseProcessing())
                    {
                        var currentResolution = new Int32Size((int)monitor.CurrentSetting.Width, (int)monitor.CurrentSetting.Height);
                        if (currentResolution != resolution)
                        {
                            // The fallback is skipped when the requested resolution already is the
                            // minimum, so a failing minimum is not tried twice.
                            if (!this.ChangeResolution(monitor.Id, resolution) && resolution != _minResolution)
                            {
                                Logger.ForceWriteLine("Change monitor:{0} resolution to {1} failed!Try set resolution to {2}", monitor.Id, resolution, _minResolution);
                                this.ChangeResolution(monitor.Id, _minResolution);
                            }
                        }
                    }
                }
            }
            return monitor;
        }

        /// <summary>
        /// Copies the monitor's current setting with the new size and its current position, stores
        /// that as the preferred setting, writes it into the mode arrays, uploads, re-downloads and
        /// reads the size back. It returns true only if the read-back size equals the request, so
        /// an unknown monitor or a configuration that was never queried compares 0 by 0 against the
        /// request. The stored preference lasts only until the next download rebuilds the monitor
        /// list from the loaded definitions.
        /// </summary>
        private bool ChangeResolution(string monitorId, Int32Size preferResolution)
        {
            Int32Size currentResolution = new Int32Size(0, 0);
            if (_isQueried)
            {
                var monitor = _monitorDevices.TryGetItem(monitorId);
                if (monitor != null)
                {
                    var position = monitor.CurrentSetting;
                    currentResolution = new Int32Size((int)position.Width, (int)position.Height);
                    position.Width = (uint)preferResolution.Width;
                    position.Height = (uint)preferResolution.Height;
                    POINTL preferPostion = new POINTL() { x = position.Left, y = position.Top };
                    monitor.PreferSetting = position;
                    if (this.CorrectMonitorDisplaySetting(monitor, preferPostion))
                    {
                        var status = UploadDisplayConfig();
                        if (status == StatusCode.Success)
                        {
                            this.DownloadDisplayConfig();
                            if (_isQueried)
                            {
                                monitor = _monitorDevices.TryGetItem(monitorId);
                                if (monitor != null)
                                {
                                    position = monitor.CurrentSetting;
                                    currentResolution = new Int32Size((int)position.Width, (int)position.Height);
                                }
                            }
                        }
                    }
                }
            }
            return currentResolution == preferResolution;
        }

        /// <summary>
        /// For each monitor whose current source index differs from the preferred one, it turns off
        /// the active path and turns on the path recorded for the preferred source, then uploads
        /// once. Unlike the verification check, this loop does not skip monitors of unknown role.
        /// </summary>
        private bool CorrectDisplaySource()
        {
            if (_isQueried)
            {
                if (!_isDisplaySourceCorrectly)
                {
                    var adjusted = false;
                    foreach (var monitor in _monitorDevices)
                    {
                        try
                        {
                            var current = monitor.CurrentSetting.DisplayIndex;
                            var prefer = monitor.PreferSetting.DisplayIndex;
                            if (current != prefer)
                            {
                                Logger.ForceWriteLine("Monitor:{0} change displayindex from :{1} to {2}", monitor.Id, monitor.CurrentSetting.DisplayIndex, monitor.PreferSetting.DisplayIndex);
                                var curIdx = monitor.ActivePathIndex;
                                // A monitor with no active path has nothing to switch off.
                                if (curIdx >= 0)
                                {
                                    _displayPaths[curIdx].flags = 0;
                                    _displayPaths[curIdx].sourceInfo.modeInfoIdx = IndexInvalid;
                                    // Mode indexes on both the old and the new path are cleared so
                                    // the system chooses modes for the new source assignment
                                    // itself.
                                    _displayPaths[curIdx].targetInfo.modeInfoIdx = IndexInvalid;
                                }
                                int newIractivecIdx;
                                // If no path exists for the preferred source, only the switch-off
                                // happens, and it still counts as an adjustment.
                                if (monitor.AvailableDisplayPaths.TryGetValue(prefer, out newIractivecIdx))
                                {
                                    _displayPaths[newIractivecIdx].flags = PathActive;
                                    _displayPaths[newIractivecIdx].sourceInfo.modeInfoIdx = IndexInvalid;
                                    _displayPaths[newIractivecIdx].targetInfo.modeInfoIdx = IndexInvalid;
                                }
                                adjusted = true;
                            }
                        }
                        catch (Exception ex)
                        {
                            Logger.WriteLineError("Failed CorrectDisplaySource of monitor:{0}  from {1} to {2}!ex:{3}", monitor.Id, monitor.CurrentSetting.DisplayIndex, monitor.PreferSetting.DisplayIndex, ex);
                        }
                    }
                    if (adjusted)
                    {
                        using (this._updateBreaker.PauseProcessing())
                        {
                            var status = UploadDisplayConfig();
                            if (status == StatusCode.Success)
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Writes the same layout that VerifyDisplaySettings checks into the cached mode arrays,
        /// then uploads once if anything changed. It returns true only when the upload succeeded.
        /// Without a main monitor nothing is written.
        /// </summary>
        private bool CorrectDisplaySettings()
        {
            var adjusted = false;
            if (_isQueried)
            {
                if (!_isDisplaySettingCorrectly)
                {
                    var monitors = new List<MonitorDevice>(_monitorDevices);

                    var mainMonitor = monitors.FirstOrDefault(x => x.MonitorType == MonitorType.MainMonitor);
                    if (mainMonitor != null)
                    {
                        monitors.Remove(mainMonitor);
                        if (CorrectMonitorDisplaySetting(mainMonitor, new POINTL() { x = 0, y = 0 }))
                        {
                            adjusted = true;
                        }

                        var touchMonitor = monitors.FirstOrDefault(x => x.MonitorType == MonitorType.TouchMonitor);
                        if (touchMonitor != null)
                        {
                            monitors.Remove(touchMonitor);
                            // The touch target y is the main monitor's preferred height, matching
                            // the verification rule.
                            if (CorrectMonitorDisplaySetting(touchMonitor, new POINTL() { x = 0, y = (int)mainMonitor.PreferSetting.Height }))
                            {
                                adjusted = true;
                            }

                        }
                        var position = new POINTL() { x = (int)mainMonitor.PreferSetting.Width, y = 0 };

                        foreach (var monitor in monitors)
                        {
                            try
                            {
                                var displayPath = _displayPaths[monitor.ActivePathIndex];
                                uint modeInfoIndex = displayPath.sourceInfo.modeInfoIdx;
                                if (monitor.CurrentSetting.Left != position.x
                                    || monitor.CurrentSetting.Top != position.y)
                                {
                                    // Only the position is written for the extra monitors; their
                                    // size and rotation stay as queried.
                                    _displayModes[modeInfoIndex].modeInfo.sourceMode.position = position;
                                    adjusted = true;
                                }

                                // The next x is advanced by the monitor's source-mode width
                                // whether or not its position had to change.
                                position.x += (int)_displayModes[modeInfoIndex].modeInfo.sourceMode.width;
                            }
                            catch (Exception ex)
                            {
                                Logger.WriteLineError("Failed change monitor :{0} position!ex:{1}", monitor.Id, ex);
                            }
                        }

                        if (adjusted)
                        {
                            using (this._updateBreaker.PauseProcessing())
                            {
                                var status = UploadDisplayConfig();
                                if (status == StatusCode.Success)
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }
            }
            return false;
        }

        private StatusCode UploadDisplayConfig()
        {
            using (this._updateBreaker.PauseProcessing())
            {
                // UseSuppliedDisplayConfig and Apply make the system take the cached arrays as the
                // new configuration, SaveToDatabase persists it, and AllowChanges lets the system
                // adjust details it cannot apply exactly.
                var result = SetDisplayConfig((uint)_displayPaths.Length, _displayPaths, (uint)_displayModes.Length, _displayModes, SdcFlags.UseSuppliedDisplayConfig | SdcFlags.Apply | SdcFlags.SaveToDatabase | SdcFlags.AllowChanges);
                return result;
            }
        }

        /// <summary>
        /// Writes position, size and rotation for one monitor into the cached arrays without
        /// uploading; callers upload afterwards. It returns true only when a difference was found
        /// and written, and an index failure is logged and returns false.
        /// </summary>
        private bool CorrectMonitorDisplaySetting(MonitorDevice monitor, POINTL preferPosition)
        {
            var preferSetting = monitor.PreferSetting;
            var currSetting = monitor.CurrentSetting;
            preferSetting.Left = preferPosition.x;
            preferSetting.Top = preferPosition.y;
            if (CheckNeedAdjustDisplaySetting(currSetting, preferSetting))
            {
                try
                {
                    var idx = monitor.ActivePathIndex;
                    var displayPath = _displayPaths[idx];
                    uint modeInfoIdx = displayPath.sourceInfo.modeInfoIdx;
                    _displayModes[modeInfoIdx].modeInfo.sourceMode.position = new POINTL()
                    {
                        x = preferSetting.Left,
                        y = preferSetting.Top
                    };

                    uint width = preferSetting.Width;
                    uint height = preferSetting.Height;
                    // Undoes the swap applied when reading, so a stored 1920 by 1080 portrait
                    // setting goes back into the source mode as 1080 by 1920.
                    if (preferSetting.Rotation == DisplayconfigRotation.Portrait
                        || preferSetting.Rotation == DisplayconfigRotation.InvertedPortrait)
                    {
                        width = preferSetting.Height;
                        height = preferSetting.Width;
                    }
                    _displayModes[modeInfoIdx].modeInfo.sourceMode.width = width;
                    _displayModes[modeInfoIdx].modeInfo.sourceMode.height = height;
                    // Rotation belongs to the target side of the path, while position and size
                    // belong to the source mode.
                    _displayPaths[idx].targetInfo.rotation = preferSetting.Rotation;
                    return true;
                }
                catch (Exception ex)
                {
                    Logger.WriteLineError("Failed CorrectMonitorDisplaySetting!ex:{0}", ex);
                }
            }
            return false;
        }

        #endregion

        #region Detecting
        private bool CheckNeedAdjustDisplaySetting(DisplaySetting currentSetting, DisplaySetting preferSetting)
        {
            // Only rotation, position and size are compared; display index and role are left to
            // the source check.
            return !(currentSetting.Rotation == preferSetting.Rotation
                && currentSetting.Left == preferSetting.Left
                && currentSetting.Top == preferSetting.Top
                && currentSetting.Width == preferSetting.Width
                && currentSetting.Height == preferSetting.Height);
        }
        private bool CheckNeedAdjustDisplaySourceIndex(DisplaySetting currentSetting, DisplaySetting preferSetting)
        {
            // Monitors of unknown role never require a source change, so they cannot fail the
            // source check.
            return currentSetting.MonitorType != MonitorType.Unknow &&
                (currentSetting.DisplayIndex != preferSetting.DisplayIndex);
        }
        #endregion

        #region UserAdjust
        /// <summary>
        /// Runs only after a successful query, and only when the configuration is incorrect or
        /// forceAdjust is set. It builds MonitorDiagnosticVM from guessed roles and all devices. If
        /// that view model reports IsSumbit, the roles then held by MonitorDevices are persisted,
        /// and everything is reloaded and identified again. Returns true when the main or touch
        /// device id differs from before.
        /// </summary>
        public bool UserAdjust(bool forceAdjust = false)
        {
            if (_isQueried && (!IsCorrectly || forceAdjust))
            {
                var orignalMainMonitor = this.MainMonitorDevice;
                var orignalTouchMonitor = this.TouchMonitorDevice;
                var orignalMainMonitorId = (orignalMainMonitor == null) ? string.Empty : orignalMainMonitor.Id;
                var orignalTouchMonitorId = (orignalTouchMonitor == null) ? string.Empty : orignalTouchMonitor.Id;

                MonitorDevice maybeMainMonitor;
                MonitorDevice maybeTouchMonitor;
                this.DebugIdentifyMonitors(out maybeMainMonitor, out maybeTouchMonitor);
                var monitorDiagnostic = new MonitorDiagnosticVM(
                    maybeMainMonitor,
                    maybeTouchMonitor,
                    this.MonitorDevices);
                if (monitorDiagnostic.IsSumbit)
                {
                    var monitorTypes = new List<MonitorType>() { MonitorType.MainMonitor, MonitorType.TouchMonitor };
                    var userDefinedSections = _userDefinedSections ?? new Dictionary<string, Dictionary<string, string>>();
                    foreach (var monitorType in monitorTypes)
                    {
                        var monitor = this.MonitorDevices.FirstOrDefault(x => x.MonitorType == monitorType);
                        // The base "IDENTITY" entry is never written as a device assignment.
                        if (monitor != null && monitor.Id != "IDENTITY")
                        {
                            string sectionName;
                            List<string> preDefinedMonitors;
                            if (MonitorTypeToSectionNameMapping.TryGetValue(monitorType, out sectionName)
                                && _preDefinedMonitors.TryGetValue(monitorType, out preDefinedMonitors) && preDefinedMonitors != null)
                            {
                                // A device that the configuration already lists for this role
                                // needs no override, so any user entry for the role is removed;
                                // any other device is written as a one-element list, for example
                                // ["ID"].
                                if (!preDefinedMonitors.Contains(monitor.Id))
                                {
                                    Dictionary<string, string> section;
                                    if (!userDefinedSections.TryGetValue(sectionName, out section) || section == null)
                                    {
                                        section = new Dictionary<string, string>();
                                        userDefinedSections[sectionName] = section;
                                    }
                                    section["AvailableDevices"] = string.Format("[\"{0}\"]", monitor.Id);
                                }
                                else
                                {
                                    Dictionary<string, string> section;
                                    if (userDefinedSections.TryGetValue(sectionName, out section) && section != null)
                                    {
                                        section.Remove("AvailableDevices");
                                        // An override section left with no keys is dropped, so an
                                        // empty file is never written for it.
                                        if (section.Count == 0)
                                        {
                                            userDefinedSections.Remove(sectionName);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // With no overrides left, the user file is deleted rather than written empty,
                    // so the next load falls back to the configuration alone.
                    if (userDefinedSections.Count == 0)
                    {
                        if (File.Exists(_userDefinedFile))
                        {
                            try
                            {
                                File.Delete(_userDefinedFile);
                            }
                            catch (Exception ex)
                            {
                                Logger.WriteLineError("Failed delete userdefined monitor setting file:{0}.ex:{1}", _userDefinedFile, ex);
                            }
                        }
                    }
                    else
                    {
                        this.Save(userDefinedSections);
                    }
                    // Reloading before identifying makes the new role mapping take effect in the
                    // same call.
                    this.LoadPreferSettings();
                    this.IdentifyAndVerifyDispalyConfig();
                    orignalMainMonitor = this.MainMonitorDevice;
                    orignalTouchMonitor = this.TouchMonitorDevice;
                    var newMainMonitorId = (orignalMainMonitor == null) ? string.Empty : orignalMainMonitor.Id;
                    var newTouchMonitorId = (orignalTouchMonitor == null) ? string.Empty : orignalTouchMonitor.Id;
                    return (!string.Equals(orignalMainMonitorId, newMainMonitorId) || !string.Equals(orignalTouchMonitorId, newTouchMonitorId));
                }
            }
            return false;
        }
        #endregion

        #region Restore PreferSetting From User Profile
        private void OnDisplaySettingsChanged()
        {
            if (DisplaySettingsChanged != null)
                DisplaySettingsChanged(this, EventArgs.Empty);
        }
        /// <summary>
        /// Returns a reference-counted scope: the first call creates the locker with a counter of
        /// 1, and nested calls return the same object with the counter raised, so each using block
        /// must dispose it exactly once.
        /// </summary>
        private IDisposable LockOnUpdating()
        {
            if (_locker != null)
            {
                _locker.Counter++;
            }
            else
            {
                _locker = new UpdatedLocker(this);
            }
            return _locker;
        }
        #region UpdatedLocker
        /// <summary>
        /// When the counter reaches zero, Dispose raises one delayed update if any change was
        /// marked during the scope, then detaches from its owner so the next LockOnUpdating starts
        /// a fresh scope.
        /// </summary>
        private class UpdatedLocker : IDisposable
        {
            public int Counter { get; set; }
            public bool IsModifed { get; set; }

            private CCDUtility _owner;

            public UpdatedLocker(CCDUtility owner)
            {
                _owner = owner;
                if (_owner == null)
                {
                    throw new ArgumentNullException("owner");
                }
                this.Counter++;
            }
            void IDisposable.Dispose()
            {
                this.Counter--;
                if (this.Counter <= 0)
                {
                    if (this.IsModifed)
                    {
                        _owner.RaiseUpdate();
                    }
                    // Clearing the owner's field is what lets OnDisplaySettingChanged see that no
                    // scope is open.
                    _owner._locker = null;
                    _owner = null;
                }
            }
        }
        #endregion
        #endregion


        #region Load Or Save
        /// <summary>
        /// Splits on a lowercase "x" and drops empty pieces; "1024x768" gives 1024 by 768, but
        /// "1024X768" and "1024" do not give two integers, so the default is returned.
        /// </summary>
        private static Int32Size ConvertToInt32Size(string parameter, Int32Size defaultValue)
        {
            bool converted = false;
            var prefer = Int32Size.Empty;
            if (!string.IsNullOrEmpty(parameter))
            {
                try
                {
                    var parameters = parameter.Split(new string[] { "x" }, StringSplitOptions.RemoveEmptyEntries);
                    int width, height;
                    if (parameters.Length == 2 && int.TryParse(parameters[0], out width) && int.TryParse(parameters[1], out height))
                    {
                        prefer = new Int32Size(width, height);
                        converted = true;
                    }
                }
                catch (Exception)
                {
                    converted = false;
                }
            }
            return converted ? prefer : defaultValue;
        }

        /// <summary>
        /// Rebuilds all preference data. The user file is loaded first, because building each
        /// role's settings reads the user overrides and user device lists. Every MonitorType value
        /// is processed. If a device id appears under two roles, the role processed later wins and
        /// the change is logged.
        /// </summary>
        private void LoadPreferSettings()
        {
            _monitorsDefinition.Clear();
            _monitorTypeMapping.Clear();
            _preferResolutions.Clear();

            LoadUserDefinedSettings();

            _preDefinedMonitors.Clear();
            var monitorTypes = Enum.GetValues(typeof(MonitorType)).OfType<MonitorType>();
            foreach (var monitorType in monitorTypes)
            {
                var settings = this.LoadMonitorTypeSettings(monitorType);
                if (settings != null)
                {
                    _monitorsDefinition[monitorType] = settings;
                    foreach (var setting in settings)
                    {
                        if (setting.DeviceId != "IDENTITY")
                        {
                            MonitorType type;
                            if (_monitorTypeMapping.TryGetValue(setting.DeviceId, out type))
                            {
                                Logger.WriteLineError("Duplicate Monitor definition.DeviceId:{0} monitor type changed {1} to {2}", setting.DeviceId, type, setting.MonitorType);
                            }
                            _monitorTypeMapping[setting.DeviceId] = setting.MonitorType;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only main and touch have configuration sections; any other role has no entry here and
        /// gets only a base setting.
        /// </summary>
        static readonly Dictionary<string, MonitorType> _sectionNameToMonitorTypeMapping = new Dictionary<string, MonitorType>
        {
            {"MainMonitorDefinition",MonitorType.MainMonitor},
            {"TouchMonitorDefinition",MonitorType.TouchMonitor},
        };
        static readonly Dictionary<MonitorType, string> MonitorTypeToSectionNameMapping = new Dictionary<MonitorType, string>();
        /// <summary>
        /// Builds the reverse map once, so the role-to-section and section-to-role lookups always
        /// agree.
        /// </summary>
        static CCDUtility()
        {
            foreach (var kv in _sectionNameToMonitorTypeMapping)
            {
                MonitorTypeToSectionNameMapping[kv.Value] = kv.Key;
            }
        }
        /// <summary>
        /// Starts from the identity setting with default display index 0 for main, 1 for touch and
        /// invalid otherwise, then applies the role's section. Devices listed in the section gain
        /// the user-assigned ids and lose any id the user assigned to the other role. For example,
        /// a device the user moved from main to touch is added to touch's list and removed from
        /// main's.
        /// </summary>
        private NamedList<DisplaySetting> LoadMonitorTypeSettings(MonitorType monitorType)
        {
            string section;
            uint originalIndex = IndexInvalid;
            MonitorType withThirdMonitor = MonitorType.Unknow;
            if (!MonitorTypeToSectionNameMapping.TryGetValue(monitorType, out section))
            {
                section = string.Empty;
            }
            switch (monitorType)
            {
                case MonitorType.MainMonitor:
                    originalIndex = 0;
                    withThirdMonitor = MonitorType.TouchMonitor;
                    break;
                case MonitorType.TouchMonitor:
                    originalIndex = 1;
                    withThirdMonitor = MonitorType.MainMonitor;
                    break;
            }
            var settings = new NamedList<DisplaySetting>();
            var displaySetting = DisplaySetting.IDENTITY;
            displaySetting.DisplayIndex = originalIndex;
            displaySetting.MonitorType = monitorType;

            if (!string.IsNullOrEmpty(section))
            {
                var setting = displaySetting;
                this.LoadDisplaySetting(ref setting, section);

                settings.Add(setting);
                // Width and height are clamped at zero, so a stored value too large for int, which
                // turns negative when cast, yields 0.
                _preferResolutions[monitorType] = new Int32Size(Math.Max(0, (int)setting.Width), Math.Max(0, (int)setting.Height));

                var available = ResourceManager.GetValue<string>(section, "AvailableDevices", string.Empty);
                // AvailableDevices is parsed as an enumeration list in the same bracketed form
                // that UserAdjust writes; anything else yields an empty list.
                var availableMeta = ParamMetaSection.CreateMeta(available, null) as EnumMeta;
                var availableMonitors = new List<string>();
                if (availableMeta != null)
                {
                    availableMonitors.AddRange(availableMeta.Values);
                }
                // save monitor device info from availablemonitors
                _preDefinedMonitors[monitorType] = new List<string>(availableMonitors);

                // the udfined monitors has higher perference (append)
                List<string> userDefinedMonitors;
                if (_userDefinedMonitors.TryGetValue(monitorType, out userDefinedMonitors) && userDefinedMonitors != null)
                {
                    foreach (var id in userDefinedMonitors)
                    {
                        if (!availableMonitors.Contains(id))
                        {
                            availableMonitors.Add(id);
                        }
                    }
                }
                // the udfined monitors has higher perference (remove)
                List<string> withThirdMonitors;
                if (_userDefinedMonitors.TryGetValue(withThirdMonitor, out withThirdMonitors) && withThirdMonitors != null)
                {
                    foreach (var id in withThirdMonitors)
                    {
                        if (availableMonitors.Contains(id))
                        {
                            availableMonitors.Remove(id);
                        }
                    }
                }

                // Each listed device starts from the role's setting and is then overridden by a
                // section named after its device id.
                var availableSettings = this.LoadAvailableMonitors(availableMonitors, setting);
                foreach (var avail in availableSettings)
                {
                    // A device already present in the list is not added twice.
                    if (!settings.ContainsKey(avail.DeviceId))
                    {
                        settings.Add(avail);
                    }
                }
            }
            else
            {
                // Roles without a section get only the base setting, with the role's default
                // display index.
                settings.Add(displaySetting);
                _preferResolutions[monitorType] = new Int32Size(Math.Max(0, (int)displaySetting.Width), Math.Max(0, (int)displaySetting.Height));
            }
            return settings;
        }

        /// <summary>
        /// Returns one setting per device id, each a copy of the base setting with DeviceId set and
        /// the device's own section applied; a null or empty list gives an empty result.
        /// </summary>
        private List<DisplaySetting> LoadAvailableMonitors(List<string> availableMonitors, DisplaySetting baseSetting)
        {
            var availableSettings = new List<DisplaySetting>();
            if (availableMonitors != null && availableMonitors.Count > 0)
            {
                foreach (var monitorId in availableMonitors)
                {
                    var preferSetting = baseSetting;
                    preferSetting.DeviceId = monitorId;
                    this.LoadDisplaySetting(ref preferSetting, monitorId);
                    availableSettings.Add(preferSetting);
                }
            }
            return availableSettings;
        }

        /// <summary>
        /// Applies, in order, the configuration section, a default third-monitor index equal to the
        /// display index, any explicit WithThirdMonitorsDisplayIndex, and finally the user section.
        /// The user section cannot change the third-monitor index, because UpdateDisplaySetting
        /// does not read that key.
        /// </summary>
        private void LoadDisplaySetting(ref DisplaySetting displaySetting, string sectionName)
        {
            if (string.IsNullOrEmpty(sectionName))
            {
                return;
            }
            var section = ResourceManager.AppSetting(sectionName).ToDictionary(x => x.Key, x => x.Value);
            this.UpdateDisplaySetting(ref displaySetting, section);
            // Copying the display index here means that, with three monitors present, a role
            // without its own third-monitor value keeps the same index.
            if (displaySetting.DisplayIndex != IndexInvalid
                && displaySetting.WithThirdMonitorDisplayIndex == IndexInvalid)
            {
                displaySetting.WithThirdMonitorDisplayIndex = displaySetting.DisplayIndex;
            }

            var withThirdMonitorDisplayIndex = GetValue<uint>(section, "WithThirdMonitorsDisplayIndex", IndexInvalid);
            if (withThirdMonitorDisplayIndex != IndexInvalid)
            {
                displaySetting.WithThirdMonitorDisplayIndex = withThirdMonitorDisplayIndex;
            }

            Dictionary<string, string> userSection;
            if (_userDefinedSections.TryGetValue(sectionName, out userSection) && userSection != null)
            {
                this.UpdateDisplaySetting(ref displaySetting, userSection);
            }
        }

        /// <summary>
        /// Each key overrides the current value only when present and convertible. Rotation is
        /// applied only for values above 0, so a missing key, read as -1, or a 0 leaves the
        /// rotation unchanged.
        /// </summary>
        private void UpdateDisplaySetting(ref DisplaySetting displaySetting, Dictionary<string, string> section)
        {
            displaySetting.DisplayIndex = GetValue<uint>(section, "DisplayIndex", displaySetting.DisplayIndex);
            displaySetting.Width = GetValue<uint>(section, "Width", displaySetting.Width);
            displaySetting.Height = GetValue<uint>(section, "Height", displaySetting.Height);
            displaySetting.Left = GetValue<int>(section, "Left", displaySetting.Left);
            displaySetting.Top = GetValue<int>(section, "Top", displaySetting.Top);
            displaySetting.SupportDDCCI = GetValue<bool>(section, "SupportDDCCI", displaySetting.SupportDDCCI);
            var rotation = GetValue<int>(section, "Rotation", -1);
            if (rotation > 0)
            {
                displaySetting.Rotation = DDCConverter.ToRotation(rotation);
            }
        }

        /// <summary>
        /// Parses the user file into sections, skipping sections and keys without a name, and
        /// clears everything if parsing throws. It then builds each role's device list from
        /// AvailableDevices, in the order main, touch, unknown; an id already claimed by an earlier
        /// role is logged and ignored. The unknown role has no section, so its list is always
        /// empty.
        /// </summary>
        private void LoadUserDefinedSettings()
        {
            var userDefinedFile = _userDefinedFile;
            _userDefinedSections.Clear();
            if (!string.IsNullOrEmpty(userDefinedFile) && File.Exists(userDefinedFile))
            {
                try
                {
                    using (var ds = new FileStream(userDefinedFile, FileMode.Open))
                    {
                        var loader = new ParameterMetaLoader();
                        var paramDefaults = loader.LoadDefaultValues(ds);
                        if (paramDefaults != null)
                        {
                            foreach (var paramSection in paramDefaults)
                            {
                                if (paramSection != null && !string.IsNullOrEmpty(paramSection.Name))
                                {
                                    var values = new Dictionary<string, string>();
                                    foreach (var kv in paramSection.Parameters)
                                    {
                                        if (!string.IsNullOrEmpty(kv.Key))
                                        {
                                            values[kv.Key] = kv.Value;
                                        }
                                    }
                                    _userDefinedSections[paramSection.Name] = values;
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    _userDefinedSections.Clear();
                    Logger.WriteLineError("Failed to parse UserDefinedMonitorSetting file {0}. Ex:{1}", userDefinedFile, ex.Message);
                }
            }
            _userDefinedMonitors.Clear();
            var monitorTypes = new List<MonitorType>() { MonitorType.MainMonitor, MonitorType.TouchMonitor, MonitorType.Unknow };
            var monitorDevices = new List<string>();
            foreach (var monitorType in monitorTypes)
            {
                string section;
                var monitors = new List<string>();
                if (MonitorTypeToSectionNameMapping.TryGetValue(monitorType, out section))
                {
                    var availableDevicesK = TryGetValue(_userDefinedSections, section, "AvailableDevices", string.Empty);
                    if (!string.IsNullOrEmpty(availableDevicesK))
                    {
                        var availableMeta = ParamMetaSection.CreateMeta(availableDevicesK, null) as EnumMeta;
                        if (availableMeta != null)
                        {
                            foreach (var value in availableMeta.Values)
                            {
                                if (!monitorDevices.Contains(value))
                                {
                                    monitors.Add(value);
                                    monitorDevices.Add(value);
                                }
                                else
                                {
                                    Logger.ForceWriteLine("Monitor device:{0} has been assigned.ignore reassign as :{1}", value, section);
                                }
                            }
                        }
                    }
                }
                _userDefinedMonitors.Add(monitorType, monitors);
            }
        }

        /// <summary>
        /// Writes each section as a bracketed name line, indented "key = value" lines and a blank
        /// line. FileMode.Create truncates any existing file and WriteThrough pushes the writes to
        /// disk, while errors are only logged.
        /// </summary>
        private void Save(Dictionary<string, Dictionary<string, string>> userDefinedMonitors)
        {
            var defaultUserDefinedFilePath = _userDefinedFile;

            try
            {
                using (var fs = new FileStream(defaultUserDefinedFilePath, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite, 64 * 1024, FileOptions.WriteThrough))
                {
                    using (StreamWriter sw = new StreamWriter(fs))
                    {
                        foreach (var persist in userDefinedMonitors)
                        {
                            sw.WriteLine("[{0}]", persist.Key);
                            foreach (var item in persist.Value)
                            {
                                sw.WriteLine("  {0} = {1}", item.Key, item.Value);
                            }
                            sw.WriteLine("  ");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError("Failed to save backlight values to file:{0} .ex:{1}", defaultUserDefinedFilePath, ex);
            }

        }


        /// <summary>
        /// Two-level lookup that returns the default when the sections map is null or the section
        /// or key is missing.
        /// </summary>
        private static string TryGetValue(Dictionary<string, Dictionary<string, string>> sections, string section, string key, string defaultValue)
        {
            if (sections != null)
            {
                Dictionary<string, string> values;
                string value;
                if (sections.TryGetValue(section, out values) && values.TryGetValue(key, out value))
                {
                    return value;
                }
            }
            return defaultValue;
        }
        /// <summary>
        /// Strings are returned unchanged and "0" or "1" become booleans; other booleans go through
        /// Convert, and enums are parsed case-insensitively. A missing key, a null section or a
        /// failed conversion returns the default, and failures are logged; for example "1" read as
        /// bool gives true.
        /// </summary>
        private static T GetValue<T>(IDictionary<string, string> section, string key, T defaultValue)
        {
            string saveValueInString;
            if (section != null && !string.IsNullOrEmpty(key) && section.TryGetValue(key, out saveValueInString))
            {
                Type type = typeof(T);
                if (type == typeof(string))
                {
                    return (T)(object)saveValueInString;
                }
                else if (type == typeof(bool) && (saveValueInString == "0" || saveValueInString == "1"))
                {
                    return (T)(object)(saveValueInString != "0");
                }
                try
                {
                    if (type.IsEnum)
                    {
                        return (T)Enum.Parse(type, saveValueInString, true);
                    }
                    else
                    {
                        return (T)Convert.ChangeType(saveValueInString, type);
                    }
                }
                catch
                {
                    Logger.WriteLineError("Failed to convert value. value:{0}, default:{1}", saveValueInString, defaultValue);
                }
            }
            return defaultValue;
        }
        #region DisplayConfigTopology
        private enum QueryDisplayFlags : uint
        {
            QDC_ALL_PATHS = 0x00000001,
            QDC_ONLY_ACTIVE_PATHS = 0x00000002,
            QDC_DATABASE_CURRENT = 0x00000004,
        }
        /// <summary>
        /// Win32 error codes returned by the display configuration calls; the code only ever tests
        /// for Success.
        /// </summary>
        internal enum StatusCode : uint
        {
            Success = 0,
            InvalidParameter = 87,
            NotSupported = 50,
            AccessDenied = 5,
            GenFailure = 31,
            BadConfiguration = 1610,
            InSufficientBuffer = 122
        }
        /// <summary>
        /// Sizes the arrays with GetDisplayConfigBufferSizes, replaces the caller's arrays with new
        /// ones of that size, then fills them. It returns true only on Success, and an exception
        /// during the calls is logged and reported as failure.
        /// </summary>
        private static bool QueryDisplayConfig(QueryDisplayFlags queryFlags, ref DisplayConfigPathInfo[] displayPaths, ref DisplayConfigModeInfo[] displayModes)
        {
            var errorCode = StatusCode.NotSupported;
            try
            {
                // The topology id is filled only for QDC_DATABASE_CURRENT queries and is not
                // returned to the caller.
                DisplayConfigTopologyId displayTopologyId = DisplayConfigTopologyId.Zero;
                uint numPathArrayElements, numModeInfoArrayElements;
                errorCode = GetDisplayConfigBufferSizes(queryFlags, out numPathArrayElements, out numModeInfoArrayElements);
                if (errorCode == StatusCode.Success)
                {
                    displayPaths = new DisplayConfigPathInfo[numPathArrayElements];
                    displayModes = new DisplayConfigModeInfo[numModeInfoArrayElements];
                    if (queryFlags == QueryDisplayFlags.QDC_DATABASE_CURRENT)
                    {
                        errorCode = QueryDisplayConfig(queryFlags, ref numPathArrayElements, displayPaths, ref numModeInfoArrayElements, displayModes, out displayTopologyId);

                    }
                    else
                    {
                        errorCode = QueryDisplayConfig(queryFlags, ref numPathArrayElements, displayPaths, ref numModeInfoArrayElements, displayModes);
                    }
                }
            }
            catch (Exception ex)
            {
                errorCode = StatusCode.NotSupported;
                Logger.WriteLineError("Failed QueryDisplayConfig!ex:{0}", ex);
            }
            return errorCode == StatusCode.Success;
        }
        [StructLayout(LayoutKind.Sequential)]
        public struct POINTL
        {
            public int x;
            public int y;
            public override string ToString()
            {
                return string.Format("({0},{1})", x, y);
            }
        }
        [StructLayout(LayoutKind.Sequential)]
        internal struct LUID
        {
            public uint LowPart;
            public Int32 HighPart;
            public override string ToString()
            {
                return string.Format("(H:{0},L:{1})", HighPart, LowPart);
            }
        }
        [StructLayout(LayoutKind.Sequential)]
        internal struct DisplayconfigPathSourceInfo
        {
            public LUID adapterId;
            public uint id;
            public uint modeInfoIdx;
            public DisplayConfigSourceStatus statusFlags;
            public override string ToString()
            {
                return string.Format("[id:{0:D8}\tadapterId:{1}\tmodeInfoIdx:{2}\tstatues:{3}]",
                     id,
                     adapterId,
                     (int)(modeInfoIdx > 1000 ? IndexInvalid : modeInfoIdx),
                     statusFlags);
            }
        }
        [Flags]
        internal enum DisplayConfigSourceStatus
        {
            Zero = 0,
            InUse = 0x00000001,
        }
        [StructLayout(LayoutKind.Sequential)]
        internal struct DisplayconfigPathTargetInfo
        {
            public LUID adapterId;
            public uint id;
            public uint modeInfoIdx;
            public VideoOutputTechnology outputTechnology;
            public DisplayconfigRotation rotation;
            public DisplayconfigScaling scaling;
            public DisplayconfigRational refreshRate;
            public DisplayconfigScanlineOrdering scanLineOrdering;
            public bool targetAvailable;
            public DisplayConfigTargetStatus statusFlags;
            public override string ToString()
            {
                return string.Format("[id:{0:D8}\tadapterId:{1}\tmodeInfoIdx:{2}\tconnectortype:{3}\tAvailable:{4}\tstatues:{5}]",
                    id,
                    adapterId,
                    (int)(modeInfoIdx > 1000 ? IndexInvalid : modeInfoIdx),
                    outputTechnology,
                    targetAvailable,
                    statusFlags);
            }
        }

        [Flags]
        internal enum DisplayConfigTargetStatus : uint
        {
            Zero = 0x00000000,

            /// <summary>
            /// The monitor is in use.
            /// </summary>
            InUse = 0x00000001,

            /// <summary>
            /// The monitor is forcible.
            /// </summary>
            FORCIBLE = 0x00000002,

            /// <summary>
            /// The monitor is a forced monitor for boot.
            /// </summary>
            ForcedAvailabilityBoot = 0x00000004,

            /// <summary>
            /// The monitor is a forced monitor for the path.
            /// </summary>
            ForcedAvailabilityPath = 0x00000008,

            /// <summary>
            /// The monitor is a forced monitor for the system.
            /// </summary>
            ForcedAvailabilitySystem = 0x00000010
        }
        [StructLayout(LayoutKind.Sequential)]
        internal struct DisplayconfigRational
        {
            public uint Numerator;
            public uint Denominator;
            public override string ToString()
            {
                return string.Format("{0}/{1}", Numerator, Denominator);
            }
        }

        [StructLayout(LayoutKind.Sequential)]
        internal struct DisplayConfigPathInfo
        {
            public DisplayconfigPathSourceInfo sourceInfo;
            public DisplayconfigPathTargetInfo targetInfo;
            public uint flags;
            public override string ToString()
            {
                return string.Format("\tActive:{0} \tSource:{1} \t\t Target:{2}", flags, sourceInfo, targetInfo);
            }
        }
        [Flags]
        enum SdcFlags : uint
        {
            Zero = 0,
            TopologyInternal = 0x00000001,
            TopologyClone = 0x00000002,
            TopologyExtend = 0x00000004,
            TopologyExternal = 0x00000008,
            TopologySupplied = 0x00000010, // Use when calling SetDisplayConfig to set a custom topology
            UseSuppliedDisplayConfig = 0x00000020, // required when specifying custom display configurations
            Validate = 0x00000040,
            Apply = 0x00000080, // Use when calling SetDisplayConfig to topology, modes, or both.
            NoOptimization = 0x00000100,
            SaveToDatabase = 0x00000200, // Use when calling SetDisplayConfig to store custom topology, modes, or both.
            AllowChanges = 0x00000400,
            PathPersistIfRequired = 0x00000800,
            ForceModeEnumeration = 0x00001000, // force mode enumeration on rebind
            AllowPathOrderChanges = 0x00002000,
            UseDatabaseCurrent = TopologyInternal | TopologyClone | TopologyExtend | TopologyExternal
        }

        #region DisplayConfigTopologyId
        public enum DisplayConfigTopologyId : uint
        {
            Zero = 0x00000000,

            DISPLAYCONFIG_TOPOLOGY_INTERNAL = 0x00000001,

            /// <summary>
            /// Clone device Topology
            /// </summary>
            DISPLAYCONFIG_TOPOLOGY_CLONE = 0x00000002,

            DISPLAYCONFIG_TOPOLOGY_EXTEND = 0x00000004,

            DISPLAYCONFIG_TOPOLOGY_EXTERNAL = 0x00000008,

            DISPLAYCONFIG_TOPOLOGY_FORCE_UINT32 = 0xFFFFFFFF
        }
        #endregion

        #region DisplayConfigDeviceInfo
        [StructLayout(LayoutKind.Sequential)]
        internal struct DisplayconfigDeviceInfoHeader
        {
            public DisplayconfigDeviceInfoType type;
            public uint size;
            public LUID adapterId;
            public uint id;
        }

        internal enum DisplayconfigDeviceInfoType : uint
        {
            DISPLAYCONFIG_DEVICE_INFO_GET_SOURCE_NAME = 1,
            DISPLAYCONFIG_DEVICE_INFO_GET_TARGET_NAME = 2,
            DISPLAYCONFIG_DEVICE_INFO_GET_TARGET_PREFERRED_MODE = 3,
            DISPLAYCONFIG_DEVICE_INFO_GET_ADAPTER_NAME = 4,
            DISPLAYCONFIG_DEVICE_INFO_SET_TARGET_PERSISTENCE = 5,
            DISPLAYCONFIG_DEVICE_INFO_GET_TARGET_BASE_TYPE = 6,
            DISPLAYCONFIG_DEVICE_INFO_FORCE_UINT32 = 0xFFFFFFFF
        }
        #endregion

        #region DisplayConfigPath/Mode Info
        [StructLayout(LayoutKind.Sequential)]
        private struct DisplayconfigVideoSignalInfo
        {
            public ulong pixelRate;
            public DisplayconfigRational hSyncFreq;
            public DisplayconfigRational vSyncFreq;
            public Displayconfig2Dregion activeSize;
            public Displayconfig2Dregion totalSize;

            public uint videoStandard;
            public DisplayconfigScanlineOrdering scanLineOrdering;

            public override string ToString()
            {
                return string.Format(
                    "totalSize:{1}\tactiveSize:{0}\tOrdering:{2}",
                    activeSize,
                    totalSize,
                    scanLineOrdering);
            }
        }

        internal enum DisplayconfigPixelformat : uint
        {
            DISPLAYCONFIG_PIXELFORMAT_8BPP = 1,
            DISPLAYCONFIG_PIXELFORMAT_16BPP = 2,
            DISPLAYCONFIG_PIXELFORMAT_24BPP = 3,
            DISPLAYCONFIG_PIXELFORMAT_32BPP = 4,
            DISPLAYCONFIG_PIXELFORMAT_NONGDI = 5,
            DISPLAYCONFIG_PIXELFORMAT_FORCE_UINT32 = 0x0FFFFFFF
        };

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct DisplayconfigTargetPreferredMode
        {
            public DisplayconfigDeviceInfoHeader header;
            public uint width;
            public uint height;
            public DisplayconfigTargetMode targetMode;
        }
        private struct Displayconfig2Dregion
        {
            public uint cx;
            public uint cy;
            public override string ToString()
            {
                return string.Format("({0},{1})", cx, cy);
            }
        }
        [StructLayout(LayoutKind.Sequential)]
        private struct DisplayconfigTargetMode
        {
            public DisplayconfigVideoSignalInfo targetVideoSignalInfo;
            public override string ToString()
            {
                return string.Format("{0}", targetVideoSignalInfo);
            }
        }

        [StructLayout(LayoutKind.Sequential)]
        internal struct DisplayconfigSourceMode
        {
            public uint width;
            public uint height;
            public DisplayconfigPixelformat pixelFormat;
            public POINTL position;
            public override string ToString()
            {
                return string.Format("position:{0}\tsize:({1},{2})\tpixelFormat:{3}", position, width, height, pixelFormat);
            }
        }

        private enum CorrectDDCStatus :uint
        {
            AdjustFailed = uint.MaxValue,
            Correctly = 0x00000000,
            AdjustSuccess = 0x00000001,
        }

        private struct DisplayConfigModeInfo
        {
            public DisplayconfigModeInfoType infoType;
            public uint id;
            public LUID adapterId;
            public DisplayconfigModeInfoUnion modeInfo;
            public override string ToString()
            {
                var value = string.Format("id:{0:D8}\tadapterId:{1}\ttype:{2}", id, adapterId, infoType);
                switch (infoType)
                {
                    case DisplayconfigModeInfoType.DISPLAYCONFIG_MODE_INFO_TYPE_SOURCE:
                        value = string.Format("[{0}\t{1}]", value, modeInfo.sourceMode);
                        break;
                    case DisplayconfigModeInfoType.DISPLAYCONFIG_MODE_INFO_TYPE_TARGET:
                        value = string.Format("[{0}\t{1}]", value, modeInfo.targetMode);
                        break;
                }
                return value;
            }

        }

        [StructLayout(LayoutKind.Explicit)]
        private struct DisplayconfigModeInfoUnion
        {
            [FieldOffset(0)]
            public DisplayconfigTargetMode targetMode;
            [FieldOffset(0)]
            public DisplayconfigSourceMode sourceMode;
        }

        internal enum DisplayconfigModeInfoType : uint
        {
            DISPLAYCONFIG_MODE_INFO_TYPE_SOURCE = 1,
            DISPLAYCONFIG_MODE_INFO_TYPE_TARGET = 2,
            DISPLAYCONFIG_MODE_INFO_TYPE_FORCE_UINT32 = 0x0FFFFFFF
        };
        #endregion
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        internal struct DisplayconfigTargetDeviceName
        {
            public DisplayconfigDeviceInfoHeader header;
            public DisplayconfigTargetDeviceNameFlags flags;
            public VideoOutputTechnology outputTechnology;
            public ushort edidManufactureId;
            public ushort edidProductCodeId;
            public uint connectorInstance;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
            public string monitorFriendlyDeviceName;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string monitorDevicePath;
        }

        [StructLayout(LayoutKind.Sequential)]
        internal struct DisplayconfigTargetDeviceNameFlags
        {
            public uint value;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        internal struct DisplayconfigSourceDeviceName
        {
            private const int Cchdevicename = 32;
            public DisplayconfigDeviceInfoHeader header;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = Cchdevicename)]
            public string viewGdiDeviceName;
        }
        internal enum DisplayconfigScaling : uint
        {
            DISPLAYCONFIG_SCALING_IDENTITY = 1,
            DISPLAYCONFIG_SCALING_CENTERED = 2,
            DISPLAYCONFIG_SCALING_STRETCHED = 3,
            DISPLAYCONFIG_SCALING_ASPECTRATIOCENTEREDMAX = 4,
            DISPLAYCONFIG_SCALING_CUSTOM = 5,
            DISPLAYCONFIG_SCALING_PREFERRED = 128,
            DISPLAYCONFIG_SCALING_FORCE_UINT32 = 0xFFFFFFFF
        }

        internal enum DisplayconfigScanlineOrdering : uint
        {
            DISPLAYCONFIG_SCANLINE_ORDERING_UNSPECIFIED = 0,
            DISPLAYCONFIG_SCANLINE_ORDERING_PROGRESSIVE = 1,
            DISPLAYCONFIG_SCANLINE_ORDERING_INTERLACED = 2,
            DISPLAYCONFIG_SCANLINE_ORDERING_INTERLACED_UPPERFIELDFIRST = DISPLAYCONFIG_SCANLINE_ORDERING_INTERLACED,
            DISPLAYCONFIG_SCANLINE_ORDERING_INTERLACED_LOWERFIELDFIRST = 3,
            DISPLAYCONFIG_SCANLINE_ORDERING_FORCE_UINT32 = 0x0FFFFFFF
        }

        #endregion

        #endregion

        #region P/Invokes
        private static DisplayconfigTargetDeviceName GetTargetDeviceName(LUID adapterId, uint targetId)
        {
            var deviceName = new DisplayconfigTargetDeviceName();
            deviceName.header.size = (uint)Marshal.SizeOf(typeof(DisplayconfigTargetDeviceName));
            deviceName.header.adapterId = adapterId;
            deviceName.header.id = targetId;
            deviceName.header.type = DisplayconfigDeviceInfoType.DISPLAYCONFIG_DEVICE_INFO_GET_TARGET_NAME;

            var status = DisplayConfigGetDeviceInfo(ref deviceName);

            return deviceName;
        }

        private static DisplayconfigSourceDeviceName GetSourceDeviceName(LUID adapterId, uint targetId)
        {
            var deviceName = new DisplayconfigSourceDeviceName();
            deviceName.header.size = (uint)Marshal.SizeOf(typeof(DisplayconfigSourceDeviceName));
            deviceName.header.adapterId = adapterId;
            deviceName.header.id = targetId;
            deviceName.header.type = DisplayconfigDeviceInfoType.DISPLAYCONFIG_DEVICE_INFO_GET_SOURCE_NAME;
            var status = DisplayConfigGetDeviceInfo(ref deviceName);
            return deviceName;
        }


        private static DisplayconfigTargetPreferredMode GetTargetPreferredMode(LUID adapterId, uint targetId)
        {
            var pMode = new DisplayconfigTargetPreferredMode();
            pMode.header.size = (uint)Marshal.SizeOf(typeof(DisplayconfigTargetPreferredMode));
            pMode.header.adapterId = adapterId;
            pMode.header.id = targetId;
            pMode.header.type = DisplayconfigDeviceInfoType.DISPLAYCONFIG_DEVICE_INFO_GET_TARGET_PREFERRED_MODE;
            var status = DisplayConfigGetDeviceInfo(ref pMode);
            return pMode;
        }

        #endregion
    }
}
