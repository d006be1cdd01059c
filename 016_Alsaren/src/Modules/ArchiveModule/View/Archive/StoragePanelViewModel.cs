/*
 * Base view model for an export panel with four commands: USB, DVD, Server and More. The first
 * three are enabled only while their target is ready and the subclass reports export items
 * selected; More is always enabled. OnActive reads device and setting state and subscribes to
 * device and DICOMEnableStorage changes, and OnDeActive removes those same handlers. Subclasses
 * supply StoreTo and IsExportItemsSelected and can call the protected UpdateStatus to make the
 * buttons query their state again.
 */
using System;
using System.Windows.Threading;
using System.Net.NetworkInformation;

using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Commands;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Models.Base.Parameters;
using Alsaren.Modules.ExamInfoModule;
using Alsaren.Services.StorageVolumeService;
using Alsaren.Services.StorageVolumeService.CustomEventArgs;
using Alsaren.Services.StorageVolumeService.Enums;
using Alsaren.Services.SystemServices;

namespace Alsaren.Modules.ArchiveModule.View.Archive
{
    /// <summary>
    /// StoragePanelViewModel, 导出面板
    /// </summary>
    public abstract class StoragePanelViewModel : ModalUiViewModel
    {
        /// <summary>
        /// Readiness flags read by the CanExecute checks; they notify nothing themselves, so each
        /// change is followed by RaiseCanExecuteChanged.
        /// </summary>
        private Boolean _isDvdRecorderReady;
        private Boolean _isUsbDiskReady;
        private Boolean _isServerReady;

        public ButtonCommand ToDvd { get; private set; }
        public ButtonCommand ToServer { get; private set; }
        public ButtonCommand ToUsb { get; private set; }
        public ButtonCommand ToMore { get; private set; }

        protected StoragePanelViewModel()
        {
            // Each command pairs an execute handler with a verify method that serves as its
            // CanExecute.
            ToUsb = new ButtonCommand("USB", OnStoreToUsb, OnVerifyStoreToUsb)
            {
                Description = "USB",
                Icon = IconEnum.USBControl
            };

            ToDvd = new ButtonCommand("DVD", OnStoreToDvd, OnVerifyStoreToDvd)
            {
                Description = "DVD",
                Icon = IconEnum.ROM
            };

            ToServer = new ButtonCommand("Server", OnStoreToServer, OnVerifyStoreToServer)
                           {
                               Description = "Server",
                               Icon = IconEnum.Server
                           };

            ToMore = new ButtonCommand("More", OnStoreToMore, OnVerifyStoreToMore)
                         {
                             Description = "More",
                             Icon = IconEnum.More
                         };
        }

        /// <summary>
        /// The three store handlers only map a button to a StorageMedia value; the export itself is
        /// the subclass's StoreTo.
        /// </summary>
        private void OnStoreToDvd(Object obj)
        {
            StoreTo(StorageMedia.DVD);
        }

        private void OnStoreToMore(Object obj)
        {
            OpenMoreExportWindow();
        }

        private void OnStoreToServer(Object obj)
        {
            StoreTo(StorageMedia.Server);
        }

        private void OnStoreToUsb(Object obj)
        {
            StoreTo(StorageMedia.USB);
        }

        /// <summary>
        /// Exports the examination to media designated.
        /// </summary>
        /// <param name="media">The media.</param>
        protected abstract void StoreTo(StorageMedia media);

        /// <summary>
        /// Determines whether any export items are selected.
        /// </summary>
        protected abstract bool IsExportItemsSelected();

        /// <summary>
        /// Empty by default, so More does nothing unless a subclass overrides this, even though its
        /// button is always enabled.
        /// </summary>
        protected virtual void OpenMoreExportWindow()
        {

        }

        private Boolean OnVerifyStoreToMore(Object arg)
        {
            return true;
        }

        /// <summary>
        /// 刷新按钮状态
        /// </summary>
        protected void UpdateStatus()
        {
            ToUsb.RaiseCanExecuteChanged();
            ToDvd.RaiseCanExecuteChanged();
            ToServer.RaiseCanExecuteChanged();
            ToMore.RaiseCanExecuteChanged();
        }

        private Boolean OnVerifyStoreToDvd(Object arg)
        {
            // Both conditions are needed; for example, a ready recorder with no items selected
            // gives false.
            return _isDvdRecorderReady && IsExportItemsSelected();
        }

        private Boolean OnVerifyStoreToServer(Object arg)
        {
            return _isServerReady && IsExportItemsSelected();
        }

        private Boolean OnVerifyStoreToUsb(Object arg)
        {
            return _isUsbDiskReady && IsExportItemsSelected();
        }

        public override void OnActive()
        {
            base.OnActive();
            var deviceManager = ServiceManager.Instance.GetService<IDeviceManager>();
            var systemSetting = ServiceManager.Instance.GetService<ISystemSettingManager>();
            //IsEnableDICOMStorage 参数存在, 则监控 IsEnableDICOMStorage 参数的值改变.
            var isEnableParameter = systemSetting.Parameters.TryGetItem("DICOMEnableStorage") as BoolParameter;
            // When the DICOMEnableStorage setting exists, server readiness follows it: the handler
            // is called once now for the initial value and then on each change. Otherwise network
            // and path are checked once.
            if (isEnableParameter != null)
            {
                OnDicomEnableStorageChanged(null, EventArgs.Empty);
                //值改变需要处理
                isEnableParameter.ValueChanged += OnDicomEnableStorageChanged;
            }
                //设备未安装则不监控 IsEnableDICOMStorage 和 Server路径
            else
            {
                _isServerReady = IsServerReady();
            }
            // USB is ready when at least one USB volume is present; one mounted volume gives a
            // count of 1, which gives true.
            _isUsbDiskReady = deviceManager.RetrieveStorageVolumes(StorageVolumeType.USB).Count > 0;
            _isDvdRecorderReady = deviceManager.IsDvdRecorderReady;

            deviceManager.StorageVolumeChanged += OnStorageVolumeManagerVolumeStateChanged;
            deviceManager.DvdRecorderReadyChanged += DeviceManagerOnDvdRecorderReadyChanged;

            // All four buttons query their state again only after every flag has been set.
            UpdateStatus();
        }

        private void DeviceManagerOnDvdRecorderReadyChanged(object sender, EventArgs eventArgs)
        {
            // The flag is updated on the main dispatcher at Background priority, and the recorder
            // state is read again inside the action, so it reflects the state when the action
            // runs.
            ServiceManager.MainDispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
            {
                var device = ServiceManager.Instance.GetService<IDeviceManager>();
                _isDvdRecorderReady = device.IsDvdRecorderReady;
                ToDvd.RaiseCanExecuteChanged();
            }));
        }

        public override void OnDeActive()
        {
            var deviceManager = ServiceManager.Instance.GetService<IDeviceManager>();

            // Removes the handlers OnActive added, so an inactive panel stops reacting to device
            // changes.
            deviceManager.StorageVolumeChanged -= OnStorageVolumeManagerVolumeStateChanged;
            deviceManager.DvdRecorderReadyChanged -= DeviceManagerOnDvdRecorderReadyChanged;

            var systemSetting = ServiceManager.Instance.GetService<ISystemSettingManager>();
            var isEnableParameter = systemSetting.Parameters.TryGetItem("DICOMEnableStorage") as BoolParameter;
            if (isEnableParameter != null)
            {
                isEnableParameter.ValueChanged -= OnDicomEnableStorageChanged;
            }
            base.OnDeActive();
        }

        private void OnStorageVolumeManagerVolumeStateChanged(object sender, StorageVolumeEventArgs e)
        {
            var device = ServiceManager.Instance.GetService<IDeviceManager>();
            // Only the flag for the volume type in the event is refreshed, directly on the raising
            // thread with no dispatcher hop.
            if (e.StorageVolumeType == StorageVolumeType.USB)
            {
                _isUsbDiskReady = device.RetrieveStorageVolumes(StorageVolumeType.USB).Count > 0;
                ToUsb.RaiseCanExecuteChanged();
            }
            else if (e.StorageVolumeType == StorageVolumeType.Network)
            {
                // Here readiness comes from the server path alone, without the network or
                // DICOMEnableStorage checks used elsewhere.
                _isServerReady = !string.IsNullOrEmpty(device.ServerPath);
                ToServer.RaiseCanExecuteChanged();
            }
            else if (e.StorageVolumeType == StorageVolumeType.CDRom)
            {
                _isDvdRecorderReady = device.IsDvdRecorderReady;
                ToDvd.RaiseCanExecuteChanged();
            }
        }

        private void OnDicomEnableStorageChanged(object sender, EventArgs e)
        {
            var systemSetting = ServiceManager.Instance.GetService<ISystemSettingManager>();
            // Uses the indexer; this handler runs only after OnActive has found the parameter.
            var storageParameter = systemSetting.Parameters["DICOMEnableStorage"] as BoolParameter;
            // Enabled DICOM storage makes the server ready whatever the network or path; disabled
            // falls back to IsServerReady.
            if (storageParameter != null && storageParameter.Value)
            {
                _isServerReady = true;
            }
            else
            {
                _isServerReady = IsServerReady();
            }

            ToServer.RaiseCanExecuteChanged();
        }

        private bool IsServerReady()
        {
            // With no network the server is never ready, even if a path is set; with a network, a
            // non-empty ServerPath is enough.
            if (NetworkInterface.GetIsNetworkAvailable())
            {
                var deviceManager = ServiceManager.Instance.GetService<IDeviceManager>();
                return !string.IsNullOrEmpty(deviceManager.ServerPath);
            }

            return false;
        }
    }
}
