/*
 * Runs the sharing helper executable to turn Windows connection sharing on or off, and publishes
 * the result through the static ShareState field and the ShareStatusChanged callback. Enabling and
 * disabling hold the same static lock, so only one helper run happens at a time. Each run kills
 * any running helper first, then starts a new one and reads its whole standard output. Enabling
 * counts as a success only when that output contains "Success". A failure or an exception sets
 * ShareFail and raises the callback, which InternetConnectManager uses to start its retries.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;
using Alsaren.IUS.Common.Log;
using Microsoft.Win32;
using Alsaren.IUS.Common.Utilities.ConfigHelper;
using Alsaren.vCloud.Common;
using Alsaren.vCloud.Common.Client;


namespace vCloud.Windows.CartSystem
{
    public class InternetShareHelper
    {
        /// <summary>
        /// Shared by EnableInternetShare and DisableInternetShare, so a disable waits for an enable
        /// in progress and the reverse.
        /// </summary>
        private static object _locker = new object();
        /// <summary>
        /// Starts as Sharing, is set back to Sharing at the start of each enable, and ends as
        /// ShareSuccess or ShareFail. Pollers such as InternetConnectManager's retry loop read it
        /// directly.
        /// </summary>
        public static ShareNetworkState ShareState = ShareNetworkState.Sharing;
        /// <summary>
        /// A public static delegate field raised with a new object as sender. It is not raised when
        /// enabling returns early or the helper cannot be started, and it is never raised by
        /// DisableInternetShare.
        /// </summary>
        public static EventHandler<ShareNetworkState> ShareStatusChanged;

        public static void EnableInternetShareAsync(string shared, string home)
        {
            // The call returns at once; callers learn the result only through ShareState or
            // ShareStatusChanged.
            Task.Run(() => { EnableInternetShare(shared, home); });
        }

        public static void EnableInternetShare(string shared, string home)
        {
            lock (_locker)
            {
                try
                {
                    // Runs before the argument check, so the registry value is written even when
                    // the call is then rejected.
                    EnableRebootPersistConnection();
                    // An empty adapter id returns without changing ShareState or raising
                    // ShareStatusChanged.
                    if (string.IsNullOrEmpty(shared) || string.IsNullOrEmpty(home))
                    {
                        Logger.WriteLineError("EnableInternetShare Error:Shared:" + shared + ",Home:" + home);
                        return;
                    }
                    ShareState = ShareNetworkState.Sharing;
                    // Killing helpers left from earlier runs comes before starting a new one, so
                    // only one instance acts on the sharing settings.
                    CloseShareProcesses();

                    using (Process getIPprocess = new Process())
                    {
                        getIPprocess.StartInfo.FileName = "vCloud.Windows.ShareNetwork.exe";
                        getIPprocess.StartInfo.Arguments = "enable \"" + shared + "\" \"" + home + "\"";
                        getIPprocess.StartInfo.Verb = "runas";
                        getIPprocess.StartInfo.CreateNoWindow = true;
                        getIPprocess.StartInfo.UseShellExecute = false;
                        getIPprocess.StartInfo.RedirectStandardOutput = true;
                        getIPprocess.StartInfo.RedirectStandardError = false;
                        getIPprocess.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                        Logger.WriteLineInfo("Begin Start Share");
                        // Start returning false is retried up to five more times with one-second
                        // pauses. A missing executable throws instead and goes to the catch block
                        // as ShareFail.
                        var isSuccess = getIPprocess.Start();
                        if(!isSuccess)
                        {
                            var retryCount = 0;
                            while(retryCount < 5)
                            {
                                retryCount++;
                                Logger.WriteLineInfo($"Retry Start Share Process {retryCount}");
                                isSuccess = getIPprocess.Start();
                                if(isSuccess)
                                {
                                    break;
                                }
                                Thread.Sleep(1000);
                            }
                        }
                        if(!isSuccess)
                        {
                            Logger.WriteLineInfo($"Start Share Process Fail!");
                            return;
                        }
                        // ReadToEnd blocks until the helper closes its output, so the lock is held
                        // for the helper's whole run.
                        var result = getIPprocess.StandardOutput.ReadToEnd();
                        Logger.WriteLineInfo("EnableInternetShare :" + result);
                        // The match is case-sensitive and may appear anywhere in the output.
                        if (result.Contains("Success"))
                        {
                            ShareState = ShareNetworkState.ShareSuccess;
                        }
                        else
                        {
                            ShareState = ShareNetworkState.ShareFail;
                        }

                        ShareStatusChanged?.Invoke(new object(), ShareState);
                    }
                }
                catch (Exception ex)
                {
                    Logger.WriteLineError($"Failed RunScriptContent ex:{ex}");
                    ShareState = ShareNetworkState.ShareFail;
                    ShareStatusChanged?.Invoke(new object(), ShareState);
                }
            }
        }

        public static void DisableInternetShare()
        {
            // Runs in the background under the same lock. It sets ShareFail whatever the helper
            // prints and raises no event, so a poller sees it as not shared.
            Task.Run(() =>
            {
                lock (_locker)
                {
                    try
                    {
                        CloseShareProcesses();
                        using (Process getIpProcess = new Process())
                        {
                            getIpProcess.StartInfo.FileName = "vCloud.Windows.ShareNetwork.exe";
                            getIpProcess.StartInfo.Arguments = "disable";
                            getIpProcess.StartInfo.Verb = "runas";
                            getIpProcess.StartInfo.CreateNoWindow = true;
                            getIpProcess.StartInfo.UseShellExecute = false;
                            getIpProcess.StartInfo.RedirectStandardOutput = true;
                            getIpProcess.StartInfo.RedirectStandardError = false;
                            getIpProcess.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                            Logger.WriteLineInfo("Begin Disable Share");
                            getIpProcess.Start();
                            var result = getIpProcess.StandardOutput.ReadToEnd();
                            Logger.WriteLineInfo("DisableInternetShare :" + result);
                            ShareState = ShareNetworkState.ShareFail;
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.WriteLineError($"Failed RunScriptContent ex:{ex}");
                        ShareState = ShareNetworkState.ShareFail;
                    }
                }
            });
        }
        
        /// <summary>
        /// Repeats until no process with the helper's name remains, pausing one second after each
        /// round of kills. An exception from Kill propagates to the caller's catch block.
        /// </summary>
        private static void CloseShareProcesses()
        {
            while(true)
            {
                var processes = Process.GetProcessesByName("vCloud.Windows.ShareNetwork");
                if (!processes.Any())
                {
                    break;
                }
                Logger.WriteLineInfo($"Exist ShareNetwork Process,close it");
                foreach (var p in processes)
                {
                    p.Kill();
                }
                Thread.Sleep(1000);
            }
        }
        /// <summary>
        /// Writes 1 only when the SharedAccess value has never been set, so an existing value,
        /// including 0, is left as it is. A missing key or denied write access gives an exception
        /// that is only logged, and sharing still goes ahead.
        /// </summary>
        private static void EnableRebootPersistConnection()
        {
            try
            {
                var key = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\SharedAccess", true);
                if (key.GetValue("EnableRebootPersistConnection") == null)
                {
                    key.SetValue("EnableRebootPersistConnection", 1);
                }
            }
            catch(Exception ex)
            {
                Logger.WriteLineError($"EnableRebootPersistConnection Error:{ex}");
            }
        }
    }
}
