// Written for the build: declared nowhere in the sources. The source-folder browser of the body-mark import window:
// while active it lists the roots of the USB volumes the device manager sees (again when a volume comes or goes),
// and the folder the user picks is handed to the window's callback.
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Services.StorageVolumeService;
using Alsaren.Services.StorageVolumeService.CustomEventArgs;
using Alsaren.Services.StorageVolumeService.Enums;

namespace Alsaren.Modules.BodyPatternModule.View
{
    public class FileBrowserViewModel : ActivableViewModel
    {
        private readonly IDeviceManager _deviceManager;
        private readonly Action<DirectoryInfo> _selectedDirectoryChanged;
        private DirectoryInfo _selectedDirectory;

        public FileBrowserViewModel(IDeviceManager deviceManager, Action<DirectoryInfo> selectedDirectoryChanged)
        {
            _deviceManager = deviceManager;
            _selectedDirectoryChanged = selectedDirectoryChanged;
            Directories = new ObservableCollection<DirectoryInfo>();
        }

        public ObservableCollection<DirectoryInfo> Directories { get; private set; }

        public DirectoryInfo SelectedDirectory
        {
            get { return _selectedDirectory; }
            set
            {
                _selectedDirectory = value;
                RaisePropertyChanged(() => SelectedDirectory);
                _selectedDirectoryChanged?.Invoke(value);
            }
        }

        protected override void OnIsActiveChanged()
        {
            base.OnIsActiveChanged();
            if (_deviceManager == null) return;
            if (IsActive)
            {
                _deviceManager.StorageVolumeChanged += OnStorageVolumeChanged;
                UpdateDirectories();
            }
            else
            {
                _deviceManager.StorageVolumeChanged -= OnStorageVolumeChanged;
            }
        }

        private void OnStorageVolumeChanged(object sender, StorageVolumeEventArgs e)
        {
            UpdateDirectories();
        }

        private void UpdateDirectories()
        {
            Directories.Clear();
            foreach (var drive in _deviceManager.RetrieveStorageVolumes(StorageVolumeType.USB).Where(x => x.IsReady))
            {
                Directories.Add(drive.RootDirectory);
            }

            if (SelectedDirectory != null && !Directories.Any(x => SelectedDirectory.FullName.StartsWith(x.FullName, StringComparison.OrdinalIgnoreCase)))
            {
                SelectedDirectory = null;
            }
        }
    }
}
