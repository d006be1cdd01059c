/*
 * Registers the running executable for auto-start under a machine Run key or as a classes-root
 * protocol handler, and records an application version. Each of these launches
 * vCloud.Windows.Register.exe from the application folder, elevated through the runas verb, with a
 * short verb ("lr", "lur", "cr", "rv") as its first argument. The registry is read in this process
 * only to decide whether a launch is needed. The helper is started and never awaited, so true
 * means the launch worked, not the registry write; any exception is logged and turned into false.
 */
using Microsoft.Win32;
using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using Alsaren.IUS.Common.Log;

namespace vCloud.Windows.Helpers
{
    public static class AutoStartupHelper
    {
        private const string Wow32RunPath = @"Software\\Microsoft\\Windows\\CurrentVersion\\Run";
        private const string Wow64RunPath = @"Software\\Wow6432Node\\Microsoft\\Windows\\CurrentVersion\\Run";


        /// <summary>
        /// Full path of the current process's main module, read once. The helper writes it as the
        /// value, and the registry checks compare against it, so an executable that has moved
        /// counts as not registered.
        /// </summary>
        private static readonly string AppExecutePath = Process.GetCurrentProcess().MainModule.FileName;
        /// <summary>
        /// Chosen once at type load: the Wow6432Node path in a 64-bit process, the other path in a
        /// 32-bit process. IsRegistered makes the same choice separately.
        /// </summary>
        private static readonly string KeyPath = Environment.Is64BitProcess ? Wow64RunPath : Wow32RunPath;

        /// <summary>
        /// Launches the helper to add appName to the Run key, unless that key already maps appName
        /// to exactly this executable path.
        /// </summary>
        public static bool Register(string appName)
        {
            Logger.WriteLineInfo("Regist app " + appName + " with path " + AppExecutePath + " to regedit.");

            try
            {
                if (IsRegistered(appName))
                {
                    return true;
                }
                var registerExecutablePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "vCloud.Windows.Register.exe");
                var startInfo = new ProcessStartInfo
                {
                    FileName = registerExecutablePath,
                    Arguments = "lr" + " " + KeyPath + " " + QuoteArgument(appName) + " " + QuoteArgument(AppExecutePath),
                    CreateNoWindow = true,
                    UseShellExecute = true,
                    WindowStyle = ProcessWindowStyle.Hidden,
                    Verb = "runas"
                };
                Process execProcess = new Process { StartInfo = startInfo };
                execProcess.Start();

                return true;
            }
            catch (Exception ex)
            {
                Logger.WriteLineError(string.Format("Regist application {0} with path {1} failed, ex:{2}", appName, AppExecutePath, ex));
                return false;
            }

        }

        /// <summary>
        /// Launches the helper with "rv" and newVersion three times, then replaces the marker files
        /// in the application folder: version 2.3 deletes every myversion_* file and writes an
        /// empty myversion_2.3. This file work runs while the helper may still be running.
        /// </summary>
        public static bool RegisterVersion(string newVersion)
        {
            Logger.WriteLineInfo("Regist app version " + newVersion);

            try
            {
                var registerExecutablePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "vCloud.Windows.Register.exe");
                var startInfo = new ProcessStartInfo
                {
                    FileName = registerExecutablePath,
                    Arguments = "rv" + " " + QuoteArgument(newVersion) + " " + QuoteArgument(newVersion) + " " + QuoteArgument(newVersion),
                    CreateNoWindow = true,
                    UseShellExecute = true,
                    WindowStyle = ProcessWindowStyle.Hidden,
                    Verb = "runas"
                };
                Process execProcess = new Process { StartInfo = startInfo };
                execProcess.Start();

                // Delete old version info
                Parallel.ForEach(Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "myversion_*"), file =>
                {
                    // A failing delete reaches the catch wrapped in an AggregateException, so
                    // false can come back after the helper was launched and before the new marker
                    // is written.
                    File.Delete(file);
                });

                File.WriteAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "myversion_" + newVersion), "");
                return true;
            }
            catch (Exception ex)
            {
                Logger.WriteLineError(string.Format("Regist app version {0} failed, ex:{1}", newVersion, ex));
                return false;
            }

        }

        /// <summary>
        /// Launches the helper with "cr", the classes-root hive name, and the quoted key and path,
        /// unless that key's "URL Protocol" value already equals this executable path.
        /// </summary>
        public static bool RegisterKey(string key)
        {
            Logger.WriteLineInfo("Regist app " + key + " with path " + AppExecutePath + " to regedit.");

            try
            {
                if (IsRegisteredKey(key))
                {
                    return true;
                }
                var registerExecutablePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "vCloud.Windows.Register.exe");
                var startInfo = new ProcessStartInfo
                {
                    FileName = registerExecutablePath,
                    Arguments = "cr" + " " + Registry.ClassesRoot.Name + " " + QuoteArgument(key) + " " + QuoteArgument(AppExecutePath),
                    CreateNoWindow = true,
                    UseShellExecute = true,
                    WindowStyle = ProcessWindowStyle.Hidden,
                    Verb = "runas"
                };
                Process execProcess = new Process { StartInfo = startInfo };
                execProcess.Start();

                return true;
            }
            catch (Exception ex)
            {
                Logger.WriteLineError(string.Format("Regist application {0} with path {1} failed, ex:{2}", key, AppExecutePath, ex));
                return false;
            }

        }

        /// <summary>
        /// Launches the helper with "lur" to remove appName from the Run key. It returns true
        /// without launching when the value is missing, unreadable or points to another executable,
        /// so such an entry stays in place.
        /// </summary>
        public static bool Unregister(string appName)
        {
            try
            {
                if (!IsRegistered(appName))
                {
                    return true;
                }
                var registerExecutablePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "vCloud.Windows.Register.exe");
                var startInfo = new ProcessStartInfo
                {
                    FileName = registerExecutablePath,
                    Arguments = "lur" + " " + KeyPath + " " + QuoteArgument(appName),
                    CreateNoWindow = true,
                    UseShellExecute = true,
                    WindowStyle = ProcessWindowStyle.Hidden,
                    Verb = "runas"
                };
                Process execProcess = new Process { StartInfo = startInfo };
                execProcess.Start();

                return true;
            }
            catch (Exception ex)
            {
                Logger.WriteLineError(string.Format("Unregist application {0} failed, ex:{1}", appName, ex));
                return false;
            }
        }

        /// <summary>
        /// Quotes a value for the helper's command line: null becomes "", each quote is
        /// backslash-escaped, and trailing backslashes are doubled so the closing quote is not read
        /// as escaped. C:\App\ becomes "C:\App\\"; a"b becomes "a\"b".
        /// </summary>
        private static string QuoteArgument(string value)
        {
            var escaped = (value ?? string.Empty).Replace("\"", "\\\"");
            int trailingBackslashes = escaped.Length - escaped.TrimEnd('\\').Length;
            escaped += new string('\\', trailingBackslashes);
            return "\"" + escaped + "\"";
        }

        /// <summary>
        /// Reads appName read-only from the Run key under HKLM. A missing key or value, a
        /// non-string value, or a logged exception gives false; otherwise the stored string must
        /// equal AppExecutePath exactly, case included.
        /// </summary>
        private static bool IsRegistered(string appName)
        {
            string executablePath = string.Empty;

            try
            {
                string keyPath = Environment.Is64BitProcess ? Wow64RunPath : Wow32RunPath;

                var regKey = Registry.LocalMachine.OpenSubKey(keyPath);
                if (regKey != null)
                {
                    executablePath = regKey.GetValue(appName) as string;
                    regKey.Close();
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError(string.Format("Get application {0} value failed, ex:{1}", appName, ex));
            }

            Logger.WriteLineDebug("AuoStartup executablePath - " + executablePath);
            return !string.IsNullOrEmpty(executablePath) && executablePath == AppExecutePath;
        }

        /// <summary>
        /// The same check against the "URL Protocol" value of the named classes-root key.
        /// </summary>
        private static bool IsRegisteredKey(string key)
        {
            string executablePath = string.Empty;

            try
            {
                var regKey = Registry.ClassesRoot.OpenSubKey(key);
                if (regKey != null)
                {
                    executablePath = regKey.GetValue("URL Protocol") as string;
                    regKey.Close();
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError(string.Format("Get application {0} value failed, ex:{1}", key, ex));
            }

            Logger.WriteLineDebug("AuoStartup executablePath - " + executablePath);
            return !string.IsNullOrEmpty(executablePath) && executablePath == AppExecutePath;
        }
    }
}
