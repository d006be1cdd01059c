using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Alsaren.Services.StorageVolumeService;
using Alsaren.Services.StorageVolumeService.Enums;

namespace Alsaren.Infrastructure.FileFolder
{
    // Written from their callers (the touch panel's RF data page): the folders of recorded RF
    // data under the RF frame buffer's root, their recording, deletion and export to USB.

    /// <summary>
    /// One folder of recorded RF data.
    /// </summary>
    public class RfFolder
    {
        public RfFolder(string path)
        {
            Path = path;
            var directory = new DirectoryInfo(path);
            Name = directory.Name;
            Date = directory.CreationTime;
            SizeInBytes = directory.GetFiles("*", SearchOption.AllDirectories).Sum(x => x.Length);
        }

        public string Path { get; private set; }

        public string Name { get; private set; }

        public DateTime Date { get; private set; }

        public long SizeInBytes { get; private set; }
    }

    /// <summary>
    /// The RF data folders under the root, following the disk as folders are made or deleted.
    /// </summary>
    public class RfDataCollecter
    {
        private readonly FileSystemWatcher _watcher;

        public RfDataCollecter(string rootPath)
        {
            RootPath = rootPath;
            Folders = new ObservableCollection<RfFolder>();
            Directory.CreateDirectory(rootPath);
            foreach (var path in Directory.GetDirectories(rootPath))
            {
                Folders.Add(new RfFolder(path));
            }
            _watcher = new FileSystemWatcher(rootPath) { NotifyFilter = NotifyFilters.DirectoryName };
            _watcher.Created += (s, e) => Folders.Add(new RfFolder(e.FullPath));
            _watcher.Deleted += (s, e) =>
            {
                foreach (var folder in Folders.Where(x => x.Path == e.FullPath).ToList())
                {
                    Folders.Remove(folder);
                }
            };
            _watcher.EnableRaisingEvents = true;
        }

        public string RootPath { get; private set; }

        public ObservableCollection<RfFolder> Folders { get; private set; }

        public bool EnableRfCollect { get; set; }

        public int RfFrameNumToStore { get; set; }

        /// <summary>
        /// Put before the time in the name of the next recording's folder.
        /// </summary>
        public string RfDataPrefix { get; set; }
    }

    /// <summary>
    /// Records, deletes and exports RF data folders.
    /// </summary>
    public class RfDataOperator
    {
        /// <summary>
        /// The RF frames come from the acquisition's RF frame buffer, a device that is not here
        /// (the acquisition is a stand-in), so no recording is made.
        /// </summary>
        public void StartCollect(RfDataCollecter collecter)
        {
            Logger.WriteLineError("RF data not recorded ({0}{1:yyyyMMdd-HHmmss}, {2} frames): no RF frame buffer.",
                collecter.RfDataPrefix, DateTime.Now, collecter.RfFrameNumToStore);
        }

        public void Delete(IEnumerable<RfFolder> folders)
        {
            foreach (var folder in folders)
            {
                Directory.Delete(folder.Path, true);
            }
        }

        /// <summary>
        /// Copies the folders to the root of the first USB volume.
        /// </summary>
        public void Export(IEnumerable<RfFolder> folders)
        {
            var usb = ServiceManager.Instance.GetService<IDeviceManager>().RetrieveStorageVolumes(StorageVolumeType.USB).FirstOrDefault();
            if (usb == null)
            {
                return;
            }
            foreach (var folder in folders)
            {
                Copy(folder.Path, System.IO.Path.Combine(usb.RootDirectory.FullName, folder.Name));
            }
        }

        private static void Copy(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (var file in Directory.GetFiles(from))
            {
                File.Copy(file, System.IO.Path.Combine(to, System.IO.Path.GetFileName(file)), true);
            }
            foreach (var directory in Directory.GetDirectories(from))
            {
                Copy(directory, System.IO.Path.Combine(to, System.IO.Path.GetFileName(directory)));
            }
        }
    }
}
