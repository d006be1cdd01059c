using System;
using System.Diagnostics;
using System.IO;
using System.Linq.Expressions;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Commands;
using ButtonCommand = Alsaren.Infrastructure.Commands.ButtonCommand;
using Alsaren.Infrastructure.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.IUS.Common.Log;
using Logger = Alsaren.IUS.Common.Log.Logger;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;

namespace vCloud.Windows.CartSystem.Network
{
    /// <summary>
    /// auto start up of view model data modeling class
    /// </summary>
    public class AutoStartUpViewModel : ViewModel
    {
        #region Defines

        /// <summary>
        /// member variable that’s responsible for specific operations of auto start up
        /// </summary>
        private AutoStartupManager _autoStartUpManager;

        /// <summary>
        /// stores the file name of EXE(into which super administrator can drag exe file)
        /// </summary>
        public string _installFileName;
        #endregion

        #region Command

        /// <summary>
        /// gets close command class object
        /// </summary>
        public ButtonCommand Close { get; private set; }

        /// <summary>
        /// gets start command class object
        /// </summary>
        public ButtonCommand Start { get; private set; }

        #endregion Command

        /// <summary>
        /// gets or sets the directory & file name of  the exe which wants to be running when device is starting up
        /// </summary>
        public string InstallFileName
        {
            get
            {
                return this._installFileName;
            }

            set
            {
                if (this._installFileName != value)
                {
                    this._installFileName = value;
                    this.OnPropertyChanged(() => InstallFileName);
                }
            }
        }

        /// <summary>
        /// Initialize a new instance of the <see cref="AutoStartUpViewModel"/> class
        /// </summary>
        public AutoStartUpViewModel()
        {
            _autoStartUpManager = new AutoStartupManager();
            Close = new ButtonCommand("Close", OnCloseCommandExcute);
            Start = new ButtonCommand("Start", OnStartCommandExcute);
            // Start is shown only when an earlier run recorded a program path.
            string retFileName = GetExitAppPath();
            if (!string.IsNullOrWhiteSpace(retFileName))
            {
                InstallFileName = retFileName;
                this.Start.IsVisible = true;
            }
            else
            {
                this.Start.IsVisible = false;
            }
        }

        /// <summary>
        /// occurs when the auto start up operation has been started or closed
        /// </summary>
        public event System.EventHandler AutoStartUpChanged;
        #region Command Excute

        /// <summary>
        /// the operations of the command named as ChooseFile which will be excuted when triggered
        /// open the specified file
        /// </summary>
        /// <param name="fileName">file name of the file which will be opened</param>
        public void OnChooseFileCommandExcute(string fileName)
        {
            // The selection is stored even when it is rejected. Only names ending in ".exe" or
            // ".msi" are run, and the match is case-sensitive.
            InstallFileName = fileName;
            if (!fileName.EndsWith(".exe") && !fileName.EndsWith(".msi"))
            {
                AppManager.Instance.GetManager<IUIManager>().ShowHintMessage(TranslateHelper.Translate("NotExeFile"));
            }
            else
            {
                RunFile(fileName);
            }
        }

        /// <summary>
        ///  whether the registry from during a period of time whether there is new change from opens exe to startup
        ///  operate the  start-up, record the registered path after startup for device restart after running
        /// </summary>
        /// <param name="fileName">file name of exe operated startup</param>
        private async void RunFile(string fileName)
        {
            try
            {
                ProcessStartInfo startInfo = new ProcessStartInfo(fileName);
                startInfo.CreateNoWindow = true;
                // Shell execute lets installers such as .msi files start, and it does not allow the
                // streams to be redirected. It hands the window style to the installer, so the style
                // stays Normal and the installer's window shows.
                startInfo.UseShellExecute = true;
                startInfo.RedirectStandardInput = false;
                startInfo.RedirectStandardOutput = false;
                startInfo.RedirectStandardError = false;
                string appName = string.Empty;
                var cancelTokenSource = new CancellationTokenSource();

                using (Process process = Process.Start(startInfo))
                {
                    Task.Run(() =>
                    {
                        do
                        {
                            if (cancelTokenSource.IsCancellationRequested)
                            {
                                return;
                            }

                            var resultInfo = _autoStartUpManager.DetectNewAutoStartupApp();
                            if (resultInfo.HasValue)
                            {
                                // Due to registration of the information to get only the registered exe path, to get the name, the path to take the corresponding name from reverse
                                var path = resultInfo.Path;
                                if (!string.IsNullOrWhiteSpace(path))
                                {
                                    // Example: "C:\Apps\Tool.exe" gives "Tool.exe".
                                    appName = path.Substring(path.LastIndexOf("\\") + 1);
                                }

                                // Delete AutoStartup file for secondary fixed
                                if (File.Exists(AutoStartupConstant.AutoStartUpFilePath))
                                {
                                    // Deleting first keeps only the latest detection, exactly two
                                    // lines, in the record file.
                                    File.Delete(AutoStartupConstant.AutoStartUpFilePath);
                                }

                                // Create a new file to record the automatic start
                                File.AppendAllText(AutoStartupConstant.AutoStartUpFilePath, appName, Encoding.UTF8);
                                File.AppendAllText(AutoStartupConstant.AutoStartUpFilePath, "\r\n" + path, Encoding.UTF8);
                                return;
                            }
                            Thread.Sleep(1000);
                        } while (string.IsNullOrWhiteSpace(appName));
                    }, cancelTokenSource.Token);

                    // Raised as soon as the installer starts, so the page closes while the install
                    // is still running.
                    AutoStartUpChanged?.Invoke(this, System.EventArgs.Empty);
                    // Waits on a background thread until the installer exits.
                    await Task.Run(() => process.WaitForExit());

                    // Once the need to continue to monitor, cancel the task
                    cancelTokenSource.Cancel();
                    // The pause comes before reading appName, which only the background task sets.
                    await Task.Delay(2000);

                    // Bring the detected startup program to the foreground
                    if (!string.IsNullOrWhiteSpace(appName) && appName.EndsWith(".exe"))
                    {
                        // Example: "Tool.exe" becomes "Tool", cut at the first ".exe".
                        appName = appName.Substring(0, appName.IndexOf(".exe"));
                        AutoStartupManager.SetForeground(appName);
                    }
                }

            }
            catch (System.Exception ex)
            {
                Logger.WriteLineError("Install EXE files failed:" + ex.ToString());
            }
        }

        /// <summary>
        /// collection object directs at the operation method when the circumstance of that close command is
        /// excutablized
        /// </summary>
        /// <param name="obj"> the parameter is loaded as close command </param>
        private void OnCloseCommandExcute(object obj)
        {
            AutoStartUpChanged?.Invoke(this, System.EventArgs.Empty);
        }
        #endregion

        /// <summary>
        /// give different operation methods when the state of start command object is transformed
        /// </summary>
        /// <param name="obj">the parameter is loaded as startup command</param>
        private void OnStartCommandExcute(object obj)
        {
            OnClickStartUp();
        }

        /// <summary>
        /// get the Path of the drag EXE saved from the file
        /// </summary>
        /// <returns> the path of EXE to record </returns>
        private string GetExitAppPath()
        {
            string recordPath = string.Empty;
            // Detecting whether the file exists, and obtains the path of the EXE in the current view
            if (File.Exists(AutoStartupConstant.AutoStartUpFilePath))
            {
                // Reading the contents of the file reads the contents of the file to determine whether there is a drag in the go-go-run path that matches the exe
                using (StreamReader reader = new StreamReader(AutoStartupConstant.AutoStartUpFilePath, Encoding.UTF8))
                {
                    reader.ReadLine();
                    recordPath = reader.ReadLine();
                }
            }
            return recordPath;
        }

        /// <summary>
        /// Automatically check whether process executable file is currently running.
        /// Currently in the operation of the directly terminated process and then run. without executable file operation instructions
        /// </summary>
        private void OnClickStartUp()
        {
            IUIManager uiManager = AppManager.Instance.GetManager<IUIManager>();

            // Fixed path is obtained by the value of the file storage, the contents of the file at the beginning of The initial time startup got drag path = program.exe
            string path = GetExitAppPath();
            try
            {
                // to see if it exists this document
                FileInfo fileInfo = new FileInfo(path);
                if (fileInfo.Exists)
                {
                    // The name of exe file
                    string exeName = fileInfo.Name;
                    // obtain processes by name and terminate this process
                    if (exeName.EndsWith(".exe"))
                    {
                        // GetProcessesByName expects the name without its extension, so "Tool.exe"
                        // becomes "Tool".
                        exeName = exeName.Substring(0, exeName.IndexOf(".exe"));
                    }

                    Process[] processInstance = Process.GetProcessesByName(exeName);
                    if (processInstance.Length > 0)
                    {
                        processInstance[0].Kill();
                    }

                    // start exe
                    using (Process p4 = new Process())
                    {
                        // The working directory is this application's base directory, not the
                        // target's folder.
                        p4.StartInfo.WorkingDirectory = System.AppDomain.CurrentDomain.BaseDirectory;
                        p4.StartInfo.UseShellExecute = true;
                        p4.StartInfo.FileName = path;
                        p4.StartInfo.CreateNoWindow = false;
                        // "runas" asks for elevation and only works with UseShellExecute set to
                        // true. If elevation is declined, Start throws, the error is logged and
                        // AutoStartUpChanged is not raised.
                        p4.StartInfo.Verb = "runas";
                        p4.Start();
                    }

                    AutoStartUpChanged?.Invoke(this, System.EventArgs.Empty);
                }
                else
                {
                    uiManager.ShowHintMessage(TranslateHelper.Translate("SetAutoStartUpFailed"));
                }

            }
            catch (System.Exception ex)
            {
                Logger.WriteLineError("Auto start up EXE file is failed:" + ex.ToString());
            }
        }
    }
}
