/*
 * Polls every 500 ms, on a background thread, for present Bluetooth devices whose device instance
 * IDs carry a VID/PID pair. For each one it makes sure the registry Device Parameters key has
 * SelectiveSuspendEnabled set to 0. Start launches the loop. Stop sets _waitEvent and waits on
 * _closeEvent, which the loop sets as it leaves; the WPF Exit and SessionEnding handlers also call
 * Stop. Each pass enumerates devices through SetupAPI, writes the registry where needed and folds
 * the result into BluetoothDongleStatus, which raises BluetoothDongleStatusChanged on the polling
 * thread whenever it changes. Once a pass has written a value, the status stays Updated.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Text.RegularExpressions;
using Microsoft.Win32;
using Alsaren.Infrastructure;
using Alsaren.DataManager.Threads;
using Alsaren.Services.StorageVolumeService.Devices;
using System.Windows;

namespace Alsaren.Services.StorageVolumeService
{
    public class BluetoothDongleChecker
    {
        #region Members

        private Thread _checkThread;

        /// <summary>
        /// Signals that no loop is running. It starts set to match the idle state, the loop sets it
        /// on exit, and Stop waits on it.
        /// </summary>
        private readonly ManualResetEvent _closeEvent = new ManualResetEvent(true);

        /// <summary>
        /// Stop signal for the loop: while it is reset, each WaitOne(500) times out and another
        /// pass runs; setting it ends the loop within one wait.
        /// </summary>
        private readonly ManualResetEvent _waitEvent = new ManualResetEvent(true);

        /// <summary>
        /// IDs written during this instance's life, without duplicates; it only grows while the
        /// status is Updated.
        /// </summary>
        private readonly IList<string> _updatedDongles = new List<string>();

        /// <summary>
        /// IDs already logged as found, so each device is logged once rather than on every 500 ms
        /// pass.
        /// </summary>
        private readonly IList<string> _foundedBluetooth = new List<string>();

        private BluetoothDongleCheckStatus _dongleCheckStatus;

        private static BluetoothDongleChecker _instance;
        #endregion

        #region Properties

        /// <summary>
        /// True once any pass has written the value; the loop never moves the status away from
        /// Updated, so this stays true from then on.
        /// </summary>
        public bool NeedRestartForDongleWorks
        {
            get { return _dongleCheckStatus == BluetoothDongleCheckStatus.Updated; }
        }

        public bool DongleChecked
        {
            get { return _dongleCheckStatus == BluetoothDongleCheckStatus.Checked; }
        }

        public BluetoothDongleCheckStatus BluetoothDongleStatus
        {
            get { return _dongleCheckStatus; }
            // Raises the event only when the value differs, so repeated passes with the same
            // result raise nothing.
            private set
            {
                if (_dongleCheckStatus != value)
                {
                    _dongleCheckStatus = value;
                    OnBluetoothDongleStatusChanged();
                }
            }
        }

        public static BluetoothDongleChecker Instance
        {
            get { return _instance ?? (_instance = new BluetoothDongleChecker()); }
        }
        #endregion

        #region Events

        public event EventHandler BluetoothDongleStatusChanged;
        #endregion

        #region Constructor

        /// <summary>
        /// Dereferences Application.Current, so it must run after the WPF Application exists; the
        /// two subscriptions tie Stop to application exit and session end.
        /// </summary>
        public BluetoothDongleChecker()
        {
            _dongleCheckStatus = BluetoothDongleCheckStatus.NoDongle;
            Application.Current.Exit += OnExit;
            Application.Current.SessionEnding += OnSessionEnding;
        }

        /// <summary>
        /// Unsubscribes before stopping, so this handler runs at most once per subscription.
        /// </summary>
        void OnSessionEnding(object sender, SessionEndingCancelEventArgs e)
        {
            Application.Current.SessionEnding -= OnSessionEnding;
            Stop();
        }

        void OnExit(object sender, ExitEventArgs e)
        {
            Application.Current.Exit -= OnExit;
            Stop();
        }

        #endregion

        #region Functions

        /// <summary>
        /// Calling Stop first means a restart never leaves two loops running. Both events are reset
        /// before the thread is created; otherwise the new loop would see the stop signal at once
        /// and end.
        /// </summary>
        public void Start()
        {
            Stop();
            _waitEvent.Reset();
            _closeEvent.Reset();
            _checkThread = ThreadManager.Create("BluetoothDongleCheckerThread", BluetoothDongleCheckerProcess, null,
                ThreadPriority.Lowest);
        }

        public void Stop()
        {
            _waitEvent.Set();
            try
            {
                if (_checkThread != null)
                {
                    // Gives the loop up to one second to finish its current pass; if _closeEvent
                    // is still unset, the thread is aborted.
                    var isClosed = _closeEvent.WaitOne(1000);
                    if (!isClosed)
                    {
                        _checkThread.Abort();
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError("Close BluetoothDongleChecker error {0}", ex);
            }

            // An aborted thread never reaches the loop's own Set, so it is set here regardless,
            // restoring the idle state.
            _closeEvent.Set();
            _checkThread = null;
        }

        private uint BluetoothDongleCheckerProcess(object o)
        {
            // Remembers the last logged error so that an exception repeating with the same message
            // on every pass is logged once; the fresh Exception only supplies a first message to
            // compare against.
            var lastException = new Exception();
            // WaitOne returns false on timeout, so the body runs every 500 ms until Stop sets
            // _waitEvent.
            while (!_waitEvent.WaitOne(500))
            {
                try
                {
                    var updatedDongles = new List<string>();
                    var currentDongleStatus = CheckBluetoothDongleStatus(updatedDongles);
                    // Updated is sticky. Example: pass one writes a value and returns Updated;
                    // pass two finds it already 0 and returns Checked, yet the status remains
                    // Updated.
                    if (BluetoothDongleStatus != BluetoothDongleCheckStatus.Updated)
                    {
                        BluetoothDongleStatus = currentDongleStatus;
                    }

                    if (BluetoothDongleStatus == BluetoothDongleCheckStatus.Updated)
                    {
                        foreach (var dongleId in updatedDongles)
                        {
                            if (!_updatedDongles.Contains(dongleId))
                            {
                                _updatedDongles.Add(dongleId);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    if (ex.Message != lastException.Message)
                    {
                        lastException = ex;
                        Logger.WriteLineError("BluetoothDongleChecker check error {0}", ex);
                    }
                }
            }

            // Tells Stop that the loop has ended cleanly.
            _closeEvent.Set();
            return 0;
        }
        #endregion 

        #region Private Functions

        /// <summary>
        /// Returns the distinct instance IDs of present devices exposing the given interface class,
        /// keeping IDs that contain VID_xxxx&amp;PID_xxxx. The list is empty if either device set
        /// cannot be created.
        /// </summary>
        private List<string> GetBluetoothDongleIdsBySetupAPI()
        {
            var dongleIdList = new List<string>();
            IntPtr devInfo = SetupAPI.SetupDiCreateDeviceInfoList(IntPtr.Zero);

            // An IntPtr of -1 is the invalid handle value these SetupAPI calls return on failure.
            if (devInfo == new IntPtr(-1))
            {
                return dongleIdList;
            }

            var guidBluetooth = new Guid("{0850302A-B344-4fda-9BE9-90576B8D46F0}");
            // DIGCF_PRESENT limits the set to attached devices, and DIGCF_DEVICEINTERFACE makes
            // the GUID an interface class; the entries are added to devInfo.
            IntPtr deviceInfo = SetupAPI.SetupDiGetClassDevsEx(
                ref guidBluetooth,
                default (string),
                IntPtr.Zero,
                DIGCF.DIGCF_PRESENT | DIGCF.DIGCF_DEVICEINTERFACE,
                devInfo,
                default(string),
                IntPtr.Zero);
            if (deviceInfo == new IntPtr(-1))
            {
                return dongleIdList;
            }

            var sb = new StringBuilder(256);
            uint i = 0;
            var deviceInfoData = SP_DEVINFO_DATA.Empty;
            // Enumeration returns false once the index passes the last device; the 256-character
            // buffer is reused for each ID.
            while (SetupAPI.SetupDiEnumDeviceInfo(deviceInfo, i++, ref deviceInfoData))
            {
                if (SetupAPI.SetupDiGetDeviceInstanceId(deviceInfo, ref deviceInfoData, sb, sb.Capacity, IntPtr.Zero))
                {
                    // An ID containing, for example, VID_1234&PID_ABCD matches; the whole instance
                    // ID is stored, not just the matched part.
                    var dongleIdMatch = Regex.Match(sb.ToString(), @"VID_[0-9|A-F]{4}&PID_[0-9|A-F]{4}");
                    if (dongleIdMatch.Success)
                    {
                        if(!dongleIdList.Contains(sb.ToString()))
                        dongleIdList.Add(sb.ToString());
                    }
                }
            }

            SetupAPI.SetupDiDestroyDeviceInfoList(deviceInfo);
            return dongleIdList;
        }

        /// <summary>
        /// Returns NoDongle for an empty list, Updated if any device needed its value written, and
        /// Checked otherwise; each ID it writes is appended to updatedDongles.
        /// </summary>
        private BluetoothDongleCheckStatus CheckBluetoothDongleStatus(IList<string> updatedDongles)
        {
            var dongleStatus = BluetoothDongleCheckStatus.Checked;
            List<string> dongleIdList = GetBluetoothDongleIdsBySetupAPI();
            if (dongleIdList.Count == 0)
            {
                dongleStatus = BluetoothDongleCheckStatus.NoDongle;
            }
            else
            {
                foreach (var dongle in dongleIdList)
                {
                    if (!_foundedBluetooth.Contains(dongle))
                    {
                        _foundedBluetooth.Add(dongle);
                        Logger.ForceWriteLine("Bluetooth Dongle found, Id: {0}", dongle);
                    }

                    var regKey = string.Format(@"SYSTEM\CurrentControlSet\Enum\{0}\Device Parameters", dongle);
                    // Opened for writing because the value may be set below; if the key is
                    // missing, the device is skipped without changing the status.
                    var subKey = Registry.LocalMachine.OpenSubKey(regKey, RegistryKeyPermissionCheck.ReadWriteSubTree);
                    if (subKey != null)
                    {
                        try
                        {
                            var keyVal = subKey.GetValue("SelectiveSuspendEnabled");
                            var status = false;
                            if (keyVal != null)
                            {
                                try
                                {
                                    // The unboxing cast only succeeds for a value stored as an int
                                    // DWORD; any other kind throws and is treated as needing a
                                    // rewrite.
                                    status = ((int)keyVal == 0);
                                }
                                catch (Exception)
                                {
                                    status = false;
                                }
                            }

                            if (keyVal == null || !status)
                            {
                                // SetValue with an int stores a DWORD, so the next pass reads back
                                // 0 and leaves this device alone.
                                subKey.SetValue("SelectiveSuspendEnabled", 0);
                                updatedDongles.Add(dongle);
                                dongleStatus = BluetoothDongleCheckStatus.Updated;
                            }
                        }
                        finally
                        {
                            subKey.Close();
                        }
                    }
                }
            }
            return dongleStatus;
        }

        #endregion 

        #region Events Function

        protected virtual void OnBluetoothDongleStatusChanged()
        {
            // Copies the delegate first, so a handler removed elsewhere between the null check and
            // the call cannot leave a null to invoke.
            EventHandler handler = BluetoothDongleStatusChanged;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        #endregion
    }
}
