/*
 * Saves the selected images to a DVD through IArchiveService. The save command is enabled only
 * while the cached recorder readiness is true and at least one image is selected. Readiness is
 * read from IDeviceManager when the view becomes active. While active, storage-volume and
 * recorder-ready events refresh it; deactivation detaches those handlers.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Threading;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Commands;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Modules.ArchiveModule.View.ViewExames;
using Alsaren.Modules.ExamInfoModule;
using Alsaren.Services.StorageVolumeService;
using Alsaren.Services.StorageVolumeService.CustomEventArgs;

namespace Alsaren.Modules.ArchiveModule.View.TransferImages
{
    public class TransferViaDvdViewModel : ModalUiViewModel
    {
        #region Constructors
        public TransferViaDvdViewModel(IEnumerable<ViewModeImage> images)
        {
            _images = images;

            StoreToDvdCommand = new ButtonCommand("StoreToDvdCommand", OnStoreToDvd, OnVerifyStoreToDvd, null)
            {
                IsEnabled = true,
                Description = "Save",
                Icon = IconEnum.Dvd
            };
        }

        #endregion

        #region Properties
        public IEnumerable<ViewModeImage> Images
        {
            get { return _images; }
        }

        public ButtonCommand StoreToDvdCommand { get; private set; }
        #endregion

        #region Methods Declaration
        private readonly IEnumerable<ViewModeImage> _images;
        /// <summary>
        /// Starts false, so saving stays disabled until UpdateDvdStatus has read the device
        /// manager.
        /// </summary>
        private bool _isDvdRecorderReady;

        private void OnStoreToDvd(object e)
        {
            // Only selected images go into the group, and the archive service is resolved on each
            // save.
            SaveItemGroup itemGroup = new ImageItemGroup(Images.Where(x => x.IsSelected).Select(x => x.Image));
            ServiceManager.Instance.GetService<IArchiveService>().Save(itemGroup, StorageMedia.Dvd);
        }

        private bool OnVerifyStoreToDvd(object e)
        {
            return (_isDvdRecorderReady && IsExportItemsSelected());
        }

        private bool IsExportItemsSelected()
        {
            return _images.Any(x => x.IsSelected);
        }

        /// <summary>
        /// Refreshes readiness before touching subscriptions, so activation shows the current state
        /// even if no event follows; true attaches the two device handlers and false detaches them.
        /// </summary>
        private void UpdateDvdStatus(bool visible)
        {
            OnStorageVolumeManagerVolumeStateChanged(null, null);
            var deviceManager = ServiceManager.Instance.GetService<IDeviceManager>();
            if (deviceManager == null)
            {
                return;
            }

            if (visible)
            {
                deviceManager.StorageVolumeChanged += OnStorageVolumeManagerVolumeStateChanged;
                deviceManager.DvdRecorderReadyChanged += DeviceManagerOnDvdRecorderReadyChanged;
            }
            else
            {
                deviceManager.StorageVolumeChanged -= OnStorageVolumeManagerVolumeStateChanged;
                deviceManager.DvdRecorderReadyChanged -= DeviceManagerOnDvdRecorderReadyChanged;
            }
        }

        private void DeviceManagerOnDvdRecorderReadyChanged(object sender, System.EventArgs eventArgs)
        {
            // Posted to the main dispatcher at Background priority; the cast selects the
            // parameterless UpdateDvdStatus overload rather than the bool one.
            ServiceManager.MainDispatcher.BeginInvoke(DispatcherPriority.Background, (System.Action)UpdateDvdStatus);
        }

        /// <summary>
        /// Copies IsDvdRecorderReady into the cached flag and re-queries the command; with no
        /// device manager the flag keeps its last value.
        /// </summary>
        public void UpdateDvdStatus()
        {
            var deviceManager = ServiceManager.Instance.GetService<IDeviceManager>();
            if (deviceManager == null)
            {
                return;
            }
            _isDvdRecorderReady = deviceManager.IsDvdRecorderReady;
            StoreToDvdCommand.RaiseCanExecuteChanged();
        }

        private void OnStorageVolumeManagerVolumeStateChanged(object sender, StorageVolumeEventArgs e)
        {
            // Unlike the recorder-ready handler, this runs the refresh directly on whichever
            // thread raised the event.
            UpdateDvdStatus();
        }

        public override void OnActive()
        {
            base.OnActive();
            UpdateDvdStatus(true);
        }

        public override void OnDeActive()
        {
            base.OnDeActive();
            UpdateDvdStatus(false);
        }
        #endregion
    }
}
