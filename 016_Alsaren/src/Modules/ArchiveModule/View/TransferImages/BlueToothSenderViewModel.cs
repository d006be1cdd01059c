/*
 * Runs a background loop that keeps polling for a Bluetooth dongle and discovering nearby devices,
 * and sends the user's selected images to one of them. Each pass of the loop sets status text and
 * merges found devices into DevicesList on the main dispatcher. StarDiscover creates the worker
 * thread and hands it the pause event. StopDiscover raises the abort flag, releases any pause and
 * waits for the loop to signal its end. Sending wraps pairing and export in a pause of discovery.
 * The Send command is enabled only while a device is chosen and at least one image is selected.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using Alsaren.DataManager.Threads;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Infrastructure.Commands;
using Alsaren.Modules.ArchiveModule.Exporters;
using Alsaren.Modules.ArchiveModule.View.ViewExames;
using Alsaren.Modules.ExamInfoModule;
using Alsaren.Modules.ArchiveModule.CustomEventArgs;
using Alsaren.Services.MessageService;
using Alsaren.Services.StorageVolumeService;

namespace Alsaren.Modules.ArchiveModule.View.TransferImages
{
    public class BlueToothSenderViewModel : ViewModel
    {
        private readonly IEnumerable<ViewModeImage> _images;
        /// <summary>
        /// Read by the discovery loop at the top of each pass; StarDiscover clears it and
        /// StopDiscover sets it.
        /// </summary>
        private bool _abortDiscovering;
        /// <summary>
        /// Non-null only while a pass of DiscoverProcess is running, so StopDiscover and
        /// PauseDiscovering can halt the scan in progress.
        /// </summary>
        private BluetoothDeviceDiscoverer _discoverer;

        private Thread _discoverThread;

        private BluetoothDeviceViewModel _selectedBluetoothDevice;
        private string _statusInfo;

        public ObservableCollection<BluetoothDeviceViewModel> DevicesList { get; private set; }

        public BluetoothDeviceViewModel SelectedBluetoothDevice
        {
            get { return _selectedBluetoothDevice; }
            // Changing the selection re-evaluates Send, whose can-execute test needs a non-null
            // device.
            set
            {
                if (!ReferenceEquals(_selectedBluetoothDevice, value))
                {
                    _selectedBluetoothDevice = value;
                    Send.RaiseCanExecuteChanged();
                }
            }
        }

        public string StatusInfo
        {
            get { return _statusInfo; }
            set
            {
                if (_statusInfo != value)
                {
                    _statusInfo = value;
                    RaisePropertyChanged(() => StatusInfo);
                }
            }
        }

        public IEnumerable<ViewModeImage> Images
        {
            get { return _images; }
        }

        public ButtonCommand Send { get; private set; }
        /// <summary>
        /// Signalled means discovery may run and reset means paused; the loop blocks on it at the
        /// start of each pass.
        /// </summary>
        private readonly ManualResetEvent _pasueDiscovering = new ManualResetEvent(false);
        /// <summary>
        /// Set by DiscoverProcess once its loop exits; StopDiscover waits on it before falling back
        /// to aborting the thread.
        /// </summary>
        private readonly ManualResetEvent _stopDiscovering = new ManualResetEvent(false);

        public BlueToothSenderViewModel(IEnumerable<ViewModeImage> images)
        {
            _images = images;
            DevicesList = new ObservableCollection<BluetoothDeviceViewModel>();
            // The list is still empty, so this yields null, which equals the field already; the
            // setter returns before touching Send, which is created only below.
            SelectedBluetoothDevice = DevicesList.FirstOrDefault();
            // Starts in the running state so the first pass of the loop is not blocked.
            _pasueDiscovering.Set();
            Send = new ButtonCommand("SendViaBluetooth", OnStoreToBluetoothDeviceExecuted, OnStoreToBluetoothDeviceCanExecuted)
            {
                Description = "Send",
                Icon = IconEnum.Send
            };
        }

        public void StarDiscover()
        {
            _abortDiscovering = false;

            // Only one worker is created; calling this again while one exists just clears the
            // abort flag.
            if (_discoverThread == null)
            {
                // The pause event is passed as the thread argument and DiscoverProcess casts it
                // back to a WaitHandle.
                _discoverThread = ThreadManager.Create("BluetoothDiscoverThread", DiscoverProcess, _pasueDiscovering);
                Logger.ForceWriteLine("Bluetooth Discover started!");
            }
        }

        public void StopDiscover()
        {
            // The flag is set before the pause is released, so a loop waking from a pause sees it
            // and exits instead of scanning again.
            _abortDiscovering = true;
            ResumeDiscovering();

            if (_discoverer != null)
            {
                // Halts the scan in progress so the loop can reach its exit test within the
                // one-second wait below.
                _discoverer.StopDiscover();
            }

            try
            {
                if (_discoverThread != null)
                {
                    // Waits up to 1000 ms for the loop's end signal; if it does not arrive, the
                    // thread is aborted.
                    if (!_stopDiscovering.WaitOne(1000))
                    {
                        _discoverThread.Abort();
                    }
                }
            }
            catch (Exception e)
            {
                Logger.WriteLineWarning("Discover thread not end. error:{0}", e.Message);
            }
            _stopDiscovering.Set();
            _discoverThread = null;
            Logger.ForceWriteLine("Bluetooth Discover stopped!");
        }

        private void UpdateStatusInfo(string info)
        {
            if (ServiceManager.MainDispatcher.CheckAccess())
            {
                StatusInfo = info;
            }
            else
            {
                // Off the UI thread, the same method is queued on the main dispatcher at
                // Background priority and then takes the direct branch.
                ServiceManager.MainDispatcher.BeginInvoke(DispatcherPriority.Background, new Action<string>(UpdateStatusInfo), info);
            }
        }

        private void ResumeDiscovering()
        {
            _pasueDiscovering.Set();
            Logger.ForceWriteLine("Bluetooth Discover resumed!");
        }

        private void PauseDiscovering()
        {
            // Resetting makes the loop block at the start of its next pass; stopping the current
            // discoverer ends the pass now running.
            _pasueDiscovering.Reset();

            if (_discoverer != null)
            {
                _discoverer.StopDiscover();
                Logger.ForceWriteLine("Bluetooth Discover paused!");
            }
        }

        private uint DiscoverProcess(object arg)
        {
            var pauseHandle = (WaitHandle)arg;
            // Holds three states: null before the first pass, then whether a dongle was seen last
            // time. The log messages are written only when the state changes.
            bool? lastAvalble = null;
            // Makes sure the restart message is logged once per run of passes that need a restart,
            // not on every pass.
            var doRestartHint = false;

            while (!_abortDiscovering)
            {
                if (!pauseHandle.WaitOne())
                {
                    continue;
                }

                // A new discoverer is created every pass and cleared in finally, even when a
                // branch leaves through continue.
                _discoverer = BluetoothDeviceDiscoverer.CreateDiscoverer();
                try
                {
                    if (!_discoverer.Available)
                    {
                        if (lastAvalble == null || lastAvalble == true)
                        {
                            Logger.ForceWriteLine("Bluetooth dongle device not detected.");
                        }
                        lastAvalble = false;
                        doRestartHint = false;
                        UpdateStatusInfo(TranslateHelper.Translate("NoBluetooth"));
                        // From this worker thread the call is dispatched, so UpdateDeviceList gets
                        // null, clears the selection and, because finish is true, removes every
                        // listed device.
                        UpdateDevices(null, true);
                        Thread.Sleep(1000);
                        continue;
                    }

                    if (!BluetoothDongleChecker.Instance.NeedRestartForDongleWorks)
                    {
                        if (lastAvalble == null || lastAvalble == false)
                        {
                            UpdateStatusInfo(TranslateHelper.Translate("ScaningWait"));
                            Logger.ForceWriteLine("Bluetooth dongle device has been detected.");
                        }

                        lastAvalble = true;
                        doRestartHint = false;
                        // The handler is attached only for this Discover call and detached when it
                        // returns.
                        using (new AuditTrial("Discovering bluetooth devices"))
                        {
                            _discoverer.DeviceDiscoverered += OnDeviceDiscoverered;
                            _discoverer.Discover();
                            _discoverer.DeviceDiscoverered -= OnDeviceDiscoverered;
                        }
                    }
                    else
                    {
                        if (!doRestartHint)
                        {
                            Logger.ForceWriteLine("Need restart for bluetooth.");
                        }
                        doRestartHint = true;
                        UpdateStatusInfo(TranslateHelper.Translate("RestartForBluetooth"));
                        // An empty array with finish true prunes the whole list, so no stale
                        // device can be chosen until the dongle works.
                        UpdateDevices(new BluetoothDevice[0], true);
                        Thread.Sleep(1000);
                    }
                }
                catch (Exception ex)
                {
                    // Errors are logged and the loop goes on with its next pass.
                    Logger.WriteLineError("Exception when scan devices" + ex);
                }
                finally
                {
                    _discoverer = null;
                }
            }

            // Tells StopDiscover that the loop has finished.
            _stopDiscovering.Set();

            return 0;
        }

        private void OnDeviceDiscoverered(object sender, BluetoothDiscoverEventArgs e)
        {
            if (BluetoothDongleChecker.Instance.DongleChecked)
            {
                // Only the End state lets UpdateDeviceList prune devices; earlier reports only add
                // entries or rename them.
                UpdateDevices(e.FoundDevices, e.State == BluetoothDiscoverState.End);
            }else
            {
                UpdateDevices(new BluetoothDevice[0],true);
                if (BluetoothDongleChecker.Instance.NeedRestartForDongleWorks)
                {
                    UpdateStatusInfo(TranslateHelper.Translate("RestartForBluetooth"));
                }
            }
        }

        /// <summary>
        /// Pauses discovery when constructed and resumes it on Dispose, so a using block keeps the
        /// scan halted for its whole body.
        /// </summary>
        class PasueDiscoveringTranscation : IDisposable
        {
            private readonly BlueToothSenderViewModel _owner;

            public PasueDiscoveringTranscation(BlueToothSenderViewModel owner)
            {
                _owner = owner;
                _owner.PauseDiscovering();
            }

            public void Dispose()
            {
                _owner.ResumeDiscovering();
            }
        }

        /// <summary>
        /// Merges devices into DevicesList by case-insensitive address. For example, with the list
        /// A,B and devices B,C with finish set, C is inserted first, giving C,A,B. B's name is
        /// refreshed, and A is removed because it is absent, which also clears the selection if A
        /// was selected.
        /// </summary>
        private void UpdateDeviceList(BluetoothDevice[] devices, bool finish)
        {
            if (devices == null)
            {
                SelectedBluetoothDevice = null;
                devices = new BluetoothDevice[0];
            }

            if (devices.Length > 0)
            {
                // Any found device clears the status text, such as the scanning-wait message.
                StatusInfo = string.Empty;
            }

            foreach (var device in devices)
            {
                var address = device.DeviceAddress;
                var o = DevicesList.FirstOrDefault(x => x.DeviceAddress.Equals(address, StringComparison.InvariantCultureIgnoreCase));
                if (o == null)
                {
                    // New devices go to the top of the list.
                    DevicesList.Insert(0, new BluetoothDeviceViewModel(device));
                    continue;
                }
                o.DeviceName = device.DeviceName;
            }

            if (finish)
            {
                // Iterates over a snapshot because items are removed from DevicesList inside the
                // loop.
                var items = DevicesList.ToArray();
                foreach (var item in items)
                {
                    var device = item;
                    if (!devices.Any(x => x.DeviceAddress.Equals(device.DeviceAddress, StringComparison.InvariantCultureIgnoreCase)))
                    {
                        DevicesList.Remove(item);
                        if (SelectedBluetoothDevice != null && item != null && SelectedBluetoothDevice.DeviceAddress.Equals(item.DeviceAddress, StringComparison.InvariantCultureIgnoreCase))
                        {
                            SelectedBluetoothDevice = null;
                        }
                    }
                }
            }
        }

        private void UpdateDevices(BluetoothDevice[] devices, bool finish)
        {
            if (ServiceManager.MainDispatcher.CheckAccess())
            {
                // On the UI thread a null or empty report changes nothing; only off-thread calls
                // pass these through to UpdateDeviceList, where they clear or prune the list.
                if (devices == null || devices.Length == 0)
                    return;
                UpdateDeviceList(devices, finish);
                return;
            }
            // Queued at ApplicationIdle, so list changes wait until the UI is otherwise idle.
            ServiceManager.MainDispatcher.BeginInvoke(new Action<BluetoothDevice[], bool>(UpdateDeviceList), DispatcherPriority.ApplicationIdle, new object[] { devices, finish });
        }

        private bool IsExportItemsSelected()
        {
            return _images.Any(x => x.IsSelected);
        }

        private bool OnStoreToBluetoothDeviceCanExecuted(object e)
        {
            return IsExportItemsSelected() && SelectedBluetoothDevice != null;
        }

        private void OnStoreToBluetoothDeviceExecuted(object e)
        {
            if (SelectedBluetoothDevice == null)
            {
                return;
            }

            // Captured once so that pairing, export and removal all use the same device even if
            // the selection changes in the meantime.
            var selectedDevice = SelectedBluetoothDevice.Device;

            // Discovery stays paused through the pairing dialog and the export, and resumes when
            // this block exits.
            using (new PasueDiscoveringTranscation(this))
            {
                var messageService = ServiceManager.Instance.GetService<IMessageBoxService>();

                using (var controller = new BluetoothPairMessageBoxController(selectedDevice,
                                                                              BluetoothAuthenicator.Instance))
                {
                    messageService.ShowActionMessageBox(controller);
                    // The images are exported only if the pairing dialog reports success.
                    if (controller.Success)
                    {
                        try
                        {
                            var archiveService = ServiceManager.Instance.GetService<IArchiveService>();
                            // The service is cast to ArchiveServiceImpl to reach its exporter. A
                            // failed cast or export error is caught and logged below.
                            var bexporter =
                                ((ArchiveServiceImpl)archiveService).GetExporter(StorageMedia.Bluetooth)
                                as BluetoothExporter;
                            if (bexporter != null)
                            {
                                bexporter.SelectedBluetoothDevice = selectedDevice;
                                // Only images currently marked selected are wrapped into the group
                                // that is saved.
                                SaveItemGroup itemGroup =
                                    new ImageItemGroup(_images.Where(x => x.IsSelected).Select(x => x.Image));
                                archiveService.Save(itemGroup, StorageMedia.Bluetooth);
                            }
                        }
                        catch (Exception ex)
                        {
                            Logger.WriteLineError("Error when export data via bluetooth,detail {0}", ex);
                        }
                        finally
                        {
                            // Runs after every export attempt, whether it succeeded or threw.
                            BluetoothAuthenicator.Instance.RemoveDevice(selectedDevice);
                        }
                    }
                }
            }
        }
    }
}
