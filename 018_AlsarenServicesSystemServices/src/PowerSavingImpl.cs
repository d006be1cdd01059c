/*
 * PostInitialize subscribes to lid-state, unfreeze, freeze-change and hard-key events and then
 * creates the auto-freeze timer. Until it runs, the timer restart returns early, and the AFE and
 * backlight toggles do nothing without the power manager. Timer ticks, lid changes and unfreezing
 * all route into DoPowerSaving, which keeps the current cause and saved state in instance fields.
 * Entering power saving freezes the image when possible, switches the monitor off or dims the
 * backlights, and then runs an external PowerSave.exe. Leaving reverses these steps in the
 * opposite order.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Threading;
using UtilityService;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Interfaces;
using Alsaren.Infrastructure.Times;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Modes;
using Alsaren.Models.Base.Parameters;
using Alsaren.Services.InputServices;
using Alsaren.Services.StorageVolumeService.Utilities;
using Alsaren.Services.StorageVolumeService.AdvantechController;
using Infrastructure = Alsaren.Infrastructure;

namespace Alsaren.Services.SystemServices
{
    /// <summary>
    /// Puts the workstation into power saving on auto-freeze or lid close and restores it when the
    /// image is unfrozen or the lid opens. Entry and exit are tracked per cause through
    /// _lastCausedBy and _powerSaved. Auto-freeze comes when the live image has stayed idle (no key,
    /// click or touch) for the AutoFreezeTimeOut setting's minutes.
    /// </summary>
    public class PowerSavingImpl : IPowerSaving, IPostInitialize
    {
        /// <summary>
        /// The cause is recorded so that a repeat of the same cause and state is ignored, and so
        /// that lid handling can differ from auto-freeze.
        /// </summary>
        enum CausedBy
        {
            None,
            AutoFreeze,
            LidOpenClose,
        }

        /// <summary>
        /// Together with _powerSaved this is the key DoPowerSaving compares against to skip repeat
        /// calls.
        /// </summary>
        private CausedBy _lastCausedBy;
        private static bool _debug = false;
        private bool _powerSaved = false;
        /// <summary>
        /// Set only when a lid close did the freezing, so that the following lid open may unfreeze
        /// the image again.
        /// </summary>
        private bool _freezedByMe = false;
        private IPowerManager _powerManager;
        /// <summary>
        /// Starts true, so a first ToggleAFE(true) does nothing until an off call has happened.
        /// </summary>
        private bool _lastAFEOn = true;
        /// <summary>
        /// When set, the exit path powers the monitor back on instead of restoring the backlight.
        /// </summary>
        private bool _monitorPowerOff = false;
        /// <summary>
        /// Counts signature failures so that only the first one is logged.
        /// </summary>
        private int _verifySignaturefailureCount = 0;
        private DispatcherTimer _autoFreezeTimer;

        /// <summary>
        /// Passes the restore arguments when on and the saving arguments when off. The tool runs
        /// AdjustHWTimes times, default 2, and each run waits up to 2000 ms. A timeout ends the
        /// loop. _lastAFEOn changes before the tool runs, so a missing or unsigned file does not
        /// cause a retry of the same state. The elapsed time is logged in every case that gets past
        /// the early returns.
        /// </summary>
        public void ToggleAFE(bool on)
        {
            if (_powerManager == null)
                return;

            // Only an AdjustAFE setting of 1, which is the default, lets the tool run.
            if (ResourceManager.GetValue<int>("PowerSaving", "AdjustAFE", 1) != 1)
                return;

            if (_lastAFEOn == on)
                return;

            _lastAFEOn = on;

            var powerSavingArgument = ResourceManager.GetValue<string>("PowerSaving", "PowerSavingArgs", "-g");
            var powerRestoreArgument = ResourceManager.GetValue<string>("PowerSaving", "PowerRestoreArgs", "-k");

            var exe = new FileInfo(Path.Combine(ServiceManager.AlsarenServiceToolsPath, @"PowerManager\PowerSave.exe"));
            var cpuClock = new CpuClock();
            if (exe.Exists && exe.Directory!=null)
            {
                if (!DigitalSignatureChecker.VerifySignature(exe.FullName))
                {
                    _verifySignaturefailureCount++;
                    if (_verifySignaturefailureCount == 1)
                    {
                        Logger.WriteLineError("PowerSave file VerifySignature  error, {0}", exe.FullName);
                    }

                }
                else
                {
                    var psi = new ProcessStartInfo
                    {
                        WorkingDirectory = exe.Directory.FullName,
                        UseShellExecute = false,
                        CreateNoWindow = true,
                        FileName = exe.FullName,
                        WindowStyle = ProcessWindowStyle.Hidden,
                        Arguments = on ? powerRestoreArgument : powerSavingArgument,
                        RedirectStandardError = true,
                        RedirectStandardOutput = true,
                    };

                    var hardwareTimes = ResourceManager.GetValue<int>("PowerSaving", "AdjustHWTimes", 2);
                    for (var i = 1; i <= hardwareTimes; i++)
                    {
                        using (var process = new Process())
                        {
                            process.StartInfo = psi;
                            process.Start();
                            // Example: with AdjustHWTimes 2, there are at most two runs of up to 2
                            // seconds each, with a 10 ms pause after each run that finishes in
                            // time.
                            if (!process.WaitForExit(2000))
                            {
                                Logger.ForceWriteLine("Power save hardware timeout");
                                break;
                            }
                            Logger.WriteLineInfo("Power save process exit code {0}", process.ExitCode);
                            System.Threading.Thread.Sleep(10);
                        }
                    }
                }
            }

            Logger.ForceWriteLine("AFE - {0}, {1} ms", (on ? "On" : "Off"), (int) cpuClock.TotalMilliSeconds);
        }

        /// <summary>
        /// Freezes the live image unless it is already frozen or a 3D acquisition is running. A 3D
        /// acquisition means the active mode is ICBI or the first IThreeD working mode is
        /// InProgress3D. Returns true only when this call did the freezing, and then shows the
        /// translated auto-freeze status text.
        /// </summary>
        private bool FreezeIf()
        {
            var probeManager = ServiceManager.Instance.GetService<IProbeManager>();
            var visual = probeManager.ScanImage.LiveVisual;
            bool im_freeze = false;

            if (!visual.IsFreezed)
            {
                Logger.WriteLineInfoIf(_debug, "AutoFreezeTimeout AutoFreeze entered");

                var doppler = visual.WorkingModes.FirstOrDefault(x => x as IThreeD != null) as IThreeD; 
                bool is3dProgress = visual.ActiveMode is ICBI ||
                     ((doppler != null) && (doppler.FourDState ==
                                           Models.FourDMode.ThreeDModeStates.InProgress3D));
                if (!is3dProgress)
                {
                    visual.Freezed = true;
                    im_freeze = true;
                    var msgService = ServiceManager.Instance.GetService<IStatusInfoDisplay>();
                    if (msgService != null)
                    {
                        msgService.StatusText = Infrastructure.Utilities.TranslateHelper.Translate("AutoFreezeMessage", true, false);
                    }
                }
            }
            return im_freeze;
        }

        public void AutoFreeze(bool on)
        {
            DoPowerSaving(CausedBy.AutoFreeze, on);
        }

        /// <summary>
        /// A call with the same cause and state as the last one returns at once, but a different
        /// cause with the same state still runs. Entry changes hardware only when the image is
        /// frozen. Any exception is swallowed, and the new cause and state are recorded anyway.
        /// </summary>
        private void DoPowerSaving(CausedBy causedBy, bool saving)
        {
            if (_lastCausedBy == causedBy && _powerSaved==saving)
                return;

            Logger.ForceWriteLine("PowerSaving, causedBy: {0}, saving:{1}", causedBy, saving);
            try
            {
                if (saving)
                {
                    var probeManager = ServiceManager.Instance.GetService<IProbeManager>();
                    var visual = probeManager.ScanImage.LiveVisual;
                    // Read before FreezeIf, which changes Freezed, so that an image the user had
                    // already frozen still counts.
                    var freezed = visual.Freezed;
                    var freezed1 = FreezeIf();
                    if (freezed || freezed1)
                    {
                        // Only a lid-caused freeze is marked for undoing; an image frozen by
                        // auto-freeze stays frozen on exit.
                        if (freezed1 && (causedBy == CausedBy.LidOpenClose))
                        {
                            _freezedByMe = true;
                        }
                        
                        var settingManager = ServiceManager.Instance.GetService<ISystemSettingManager>();
                        if (settingManager != null)
                        {
                            var augParameter = (BoolParameter)settingManager.Parameters["AutoFreezeScreenOff"];
                            // The monitor is switched off when AutoFreezeScreenOff is true, or
                            // always for a lid close. A parameter of another type fails this cast,
                            // and the outer catch then skips the backlight and AFE steps.
                            if ((augParameter != null && augParameter.Value) || causedBy == CausedBy.LidOpenClose)
                            {
                                MonitorConfiguration.SetMonitorStatus(true, true);
                                _monitorPowerOff = true;
                            }
                        }
                        ToggleScreenBackLight(false);
                        ToggleAFE(false);
                    }
                }
                else
                {
                    ToggleAFE(true);
                    // With the monitor off, it is powered back on and the backlight is left alone.
                    // Otherwise a lid open skips the backlight restore, while the other causes
                    // restore it.
                    if (_monitorPowerOff)
                    {
                        _monitorPowerOff = false;
                        MonitorConfiguration.SetMonitorStatus(false, true);
                    }
                    else if (causedBy != CausedBy.LidOpenClose)
                    {
                        ToggleScreenBackLight(true);
                    }

                    if (_freezedByMe)
                    {
                        _freezedByMe = false;
                        // UnfreezeAfterLidOpen defaults to true.
                        if (ResourceManager.GetValue<bool>("PowerSaving", "UnfreezeAfterLidOpen", true))
                        {
                            var pm = ServiceManager.Instance.GetService<IProbeManager>();
                            var visual = pm.ScanImage.LiveVisual;
                            visual.Freezed = false;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            // Recorded even when the steps above threw, so a failed attempt is not repeated for
            // the same cause and state.
            _lastCausedBy = causedBy;
            _powerSaved = saving;
        }

        /// <summary>
        /// Does nothing while the lid is closed. Each monitor is set only when its setting is 0 or
        /// more; the default of -1 leaves it alone. Example: with a setting of 20 and a current
        /// value of 80, off writes 20, and with a current value of 10 it writes 10, so dimming
        /// never raises the level. On writes the current value back.
        /// </summary>
        private void ToggleScreenBackLight(bool on)
        {
            if (_powerManager == null || _powerManager.IsLidClose)
                return;
            var value = ResourceManager.GetValue<int>("PowerSaving","PowerSavingBacklight",-1);
            if (value >= 0)
            {
                var bl = on ? MonitorBacklightHelper.Instance.PrimaryMonitorBacklight.CurrentValue : Math.Min(value, MonitorBacklightHelper.Instance.PrimaryMonitorBacklight.CurrentValue);
                AdvantechBoardManager.Instance.SetBacklightValue(0, bl);
                Logger.ForceWriteLine("Set primary monitor backlight to {0}", bl);
            }

            value = ResourceManager.GetValue<int>("PowerSaving", "PowerSavingBacklight2", -1);
            if (value >= 0)
            {
                var bl = on ? MonitorBacklightHelper.Instance.SecondaryMonitorBacklight.CurrentValue : Math.Min(value, MonitorBacklightHelper.Instance.SecondaryMonitorBacklight.CurrentValue);
                AdvantechBoardManager.Instance.SetBacklightValue(1, bl);
                Logger.ForceWriteLine("Set secondary monitor backlight to {0}", bl);
            }
        }

        /// <summary>
        /// Must run before any timer or lid handling can take place. The timer is created last and
        /// started by RestartAutoFreezeTime.
        /// </summary>
        public void PostInitialize()
        {
            _powerManager = ServiceManager.Instance.GetService<Alsaren.Services.SystemServices.IPowerManager>();
            if (_powerManager != null)
            {
                _powerManager.LidStateChanged += OnLidStateChanged;
            }
            var probeManager = ServiceManager.Instance.GetService<IProbeManager>();
            var scanImage = probeManager.ScanImage;
            if (scanImage.LiveVisual != null)
            {
                scanImage.LiveVisual.UnFreezing += OnBringToUse;
                // Every freeze change restarts the idle timer. While the image is frozen, the
                // restart only stops the timer.
                scanImage.LiveVisual.FreezedChanged += (sender, e) => RestartAutoFreezeTime();
            }
            var keyboard = ServiceManager.Instance.GetService<IHardkeyboardService>();
            if (keyboard != null)
            {
                keyboard.PreKeyCommandExecuted += (sender, e) => RestartAutoFreezeTime();
            }
            _autoFreezeTimer = new DispatcherTimer();
            _autoFreezeTimer.Tick += OnAutoFreezeTimeOut;
            RestartAutoFreezeTime();
        }

        /// <summary>
        /// The user's input restarts the idle time of a live image: the system setting
        /// AutoFreezeTimeOut in minutes (the product's when the settings hold none); a value that is
        /// no positive number turns auto-freeze off.
        /// </summary>
        public void RestartAutoFreezeTime()
        {
            if (_autoFreezeTimer == null)
                return;
            _autoFreezeTimer.Stop();
            var productTimeOut = ResourceManager.GetValue<string>("Product-GeneralSpecification", "AutoFreezeTimeOut", "15");
            var timeOut = ServiceManager.Instance.GetService<ISystemSettingValues>().GetParameterValue("AutoFreezeTimeOut", productTimeOut);
            double minutes;
            // Examples: "15" gives 15 minutes, and because of the invariant culture "1.5" gives 90
            // seconds. "0", "-3" or "abc" leave the timer stopped.
            if (!ServiceManager.Instance.GetService<IProbeManager>().ScanImage.LiveVisual.Freezed &&
                double.TryParse(timeOut, NumberStyles.Float, CultureInfo.InvariantCulture, out minutes) && minutes > 0)
            {
                _autoFreezeTimer.Interval = TimeSpan.FromMinutes(minutes);
                _autoFreezeTimer.Start();
            }
        }

        private void OnAutoFreezeTimeOut(object sender, EventArgs e)
        {
            // Stopped first so that it fires once. Input or an unfreeze starts it again.
            _autoFreezeTimer.Stop();
            AutoFreeze(true);
        }

        private void OnLidStateChanged(object sender, EventArgs e)
        {
            // PowerSavingForLidClose defaults to true. A closed lid enters power saving and an
            // open lid leaves it.
            var enableLidPower = ResourceManager.GetValue<bool>("PowerSaving","PowerSavingForLidClose",true);
            if (enableLidPower)
            {
                DoPowerSaving(CausedBy.LidOpenClose,_powerManager.IsLidClose);
            }
        }

        private void OnBringToUse(object sender, FreezingEventArgs e)
        {
            // Unfreezing always exits under the AutoFreeze cause. After a lid-caused entry, that
            // cause differs from the recorded one, so the exit still runs.
            DoPowerSaving(CausedBy.AutoFreeze, false);
        }

    }
}
