/*
 * Provides the shared command flow for settings options that pick a path, stop the local server
 * and database processes, run a data operation, and restart the server. OperateCommand calls
 * OnOperateExecute, which gets a path from the subclass's ChoosePath on the calling thread. It
 * then runs KillServerProcess and the subclass's OperateExecute together on a worker thread.
 * Subclasses also reuse StartServerProcess, GetStorageServerPath and DirectoryCopy. The command
 * stays disabled and labelled "Operating" until the work finishes.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Forms;
using vCloud.Windows.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Common.Enums;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.System.ViewModels;

namespace vCloud.Windows.Displayers.CarotidDisplayer.LicenseRegist
{
    public class ControlOptionViewModel : ISettingOptionViewModel
    {
        private bool _isOperating;
        /// <summary>
        /// Holds the label the subclass set, so it can be put back after the operation.
        /// </summary>
        private string _commandDescription;
        protected readonly IPlatformManager PlatformManager;
        protected readonly IUIManager UIManager;
        /// <summary>
        /// Hint key that subclasses set in their constructors and show on success.
        /// </summary>
        protected string SuccessHint;

        public string Description { get; set; }
        public bool IsVisible { get; set; }
        public bool IsEnabled { get; set; }
        public bool AutoSave { get; set; }
        public ButtonCommand OperateCommand { get; }

        public ControlOptionViewModel()
        {
            PlatformManager = AppManager.Instance.GetManager<IPlatformManager>();
            UIManager = AppManager.Instance.GetManager<IUIManager>();
            OperateCommand = new ButtonCommand(OnOperateExecute);
        }

        /// <summary>
        /// The base returns null, so without an override the command only toggles its own state.
        /// </summary>
        protected virtual string ChoosePath() => null;

        /// <summary>
        /// This is async void because it is a command callback. The await resumes on the caller's
        /// context, so the label and enabled state are restored there. A null or empty path skips
        /// the worker step entirely.
        /// </summary>
        private async void OnOperateExecute(object obj)
        {
            OperateCommand.IsEnabled = false;
            _commandDescription = OperateCommand.Description;
            OperateCommand.Description = "Operating";
            var path = ChoosePath();
            if (!string.IsNullOrEmpty(path))
            {
                await Task.Run(() =>
                {
                    // The server and database processes are stopped before the subclass reads or
                    // replaces their folders.
                    KillServerProcess();
                    OperateExecute(path);
                });
            }
            OperateCommand.IsEnabled = true;
            OperateCommand.Description = _commandDescription;
        }

        protected void StartServerProcess()
        {
            try
            {
                // Launches the bundled server executable hidden, through the shell, with the
                // argument True.
                Process.Start(new ProcessStartInfo()
                {
                    FileName = AppDomain.CurrentDomain.BaseDirectory + "PersonalFenritorDependencies\\vCloud.Server.Core.exe",
                    Arguments = "True",
                    WindowStyle = ProcessWindowStyle.Hidden,
                    RedirectStandardInput = false,
                    RedirectStandardOutput = false,
                    UseShellExecute = true
                });
                var clientManager = AppManager.Instance.GetManager<IvCloudClientManager>();
                var serverManager = AppManager.Instance.GetManager<ILocalServerManager>();
                // Polls every 500 ms with no timeout, so login is attempted only after the client
                // reports a connection; until then this thread keeps waiting.
                while (!clientManager.IsConnected)
                {
                    System.Threading.Thread.Sleep(500);
                }
                serverManager.LoginManagement();
            }
            catch (Exception)
            {
                // Any launch or login failure asks the user, on the UI thread, whether to restart.
                // Yes restarts the application and then kills the client and server processes.
                PlatformManager.MainDispatcher.Invoke(() =>
                {
                    var result = AppManager.Instance.GetManager<IUIManager>().ShowMessageBox("Warning", "DataOperationRestart",
                        MessageBoxButtonEnum.YesNo);
                    if (result == MessageBoxResult.Yes)
                    {
                        PlatformManager.ApplicationRestart();
                        KillRelevantProcess();
                    }
                });
            }
        }

        /// <summary>
        /// Kills every process named vCloud.Windows, then the server and database processes.
        /// </summary>
        private void KillRelevantProcess()
        {
            foreach (var process in Process.GetProcessesByName("vCloud.Windows"))
            {
                process.Kill();
            }
            KillServerProcess();
        }

        /// <summary>
        /// Each kill is followed by a one-second pause, so one server and one mongod process take
        /// about two seconds to stop.
        /// </summary>
        private void KillServerProcess()
        {
            foreach (var process in Process.GetProcessesByName("vCloud.Server.Core"))
            {
                process.Kill();
                System.Threading.Thread.Sleep(1000);
            }
            foreach (var process in Process.GetProcessesByName("mongod"))
            {
                process.Kill();
                System.Threading.Thread.Sleep(1000);
            }
        }

        protected virtual void OperateExecute(string destinationPath)
        {

        }

        /// <summary>
        /// Reads the server settings line by line and uses the first line that contains
        /// StorageFolder. It returns null if the file or such a line is missing. The value is the
        /// text after the first colon minus the last three characters: for a 12-character line with
        /// its colon at index 5 and no surrounding whitespace, Substring(6, 3) is returned.
        /// </summary>
        protected string GetStorageServerPath()
        {
            var filePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PersonalFenritorDependencies\\Settings\\Server\\Setting.Conf");
            if (!File.Exists(filePath))
            {
                return null;
            }
            using (var reader = new StreamReader(filePath))
            {
                while (reader.Peek() != -1)
                {
                    var once = reader.ReadLine();
                    if (once != null && once.Contains("StorageFolder"))
                    {
                        var index = once.IndexOf(':');
                        return once.Trim().Substring(index + 1, once.Length - index - 4);
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Copies the tree recursively and throws DirectoryNotFoundException for a missing source.
        /// Because CopyTo is called with overwrite false, a file of the same name already in the
        /// destination throws IOException.
        /// </summary>
        protected void DirectoryCopy(string sourceDirName, string destDirName, bool copySubDirs = true)
        {
            var dir = new DirectoryInfo(sourceDirName);
            if (!dir.Exists)
            {
                throw new DirectoryNotFoundException(
                    "Source directory does not exist or could not be found: "
                    + sourceDirName);
            }
            var dirs = dir.GetDirectories();

            // If the destination directory doesn't exist, create it.
            if (!Directory.Exists(destDirName))
            {
                Directory.CreateDirectory(destDirName);
            }

            // Get the file contents of the directory to copy.
            var files = dir.GetFiles();
            foreach (var file in files)
            {
                var temppath = Path.Combine(destDirName, file.Name);
                file.CopyTo(temppath, false);
            }

            // If copying subdirectories, copy them and their contents to new location.
            if (copySubDirs)
            {
                foreach (var subdir in dirs)
                {
                    string temppath = Path.Combine(destDirName, subdir.Name);
                    // The recursive call uses the default copySubDirs of true, so the flag only
                    // affects the top level.
                    DirectoryCopy(subdir.FullName, temppath);
                }
            }
        }

        public void Dispose()
        {
            
        }

        public void SaveValue()
        {
            
        }

        public void SetToSavedValue()
        {
            
        }

        public void UpdateSavedValue()
        {
            
        }
    }
}
