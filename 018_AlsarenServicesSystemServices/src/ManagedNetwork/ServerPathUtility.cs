using System;
using System.IO;
using Alsaren.Infrastructure;

namespace Alsaren.Services.SystemServices.ManagedNetwork
{
    /// <summary>
    /// Path Manager static tool class
    /// </summary>
    public static class ServerPathUtility
    {
        /// <summary>
        /// Determines whether [is directory exist] [the specified directory].
        /// </summary>
        /// <param name="directory">The directory.</param>
        /// <returns>
        /// 	<c>true</c> if [is directory exist] [the specified directory]; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsDirectoryExist(string directory)
        {
            // Runs the check under a timeout because Directory.Exists on an unreachable network
            // path can block for a long time.
            return RunTimeoutableExecutor("CheckDirPath", ()=>Directory.Exists(directory));
        }

        /// <summary>
        /// Determines whether [is file exist] [the specified file path].
        /// </summary>
        /// <param name="filePath">The file path.</param>
        /// <returns>
        /// 	<c>true</c> if [is file exist] [the specified file path]; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsFileExist(string filePath)
        {
            return RunTimeoutableExecutor("CheckFilePath", () => File.Exists(filePath));
        }

        /// <summary>
        /// Runs the timeoutable executor.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="action">The action.</param>
        /// <returns></returns>
        private static bool RunTimeoutableExecutor(string name, Func<bool> action)
        {
            // Stays false if the action times out or throws, so a hung or failing check reads as
            // "does not exist".
            bool exist = false;
            var executor = new UtilityService.TimeoutableExecutor(
                "CheckFilePath", () => { exist = action.Invoke(); }, null);
            try
            {
                ISystemSettingManager manager = Alsaren.Infrastructure.ServiceManager.Instance.GetService<ISystemSettingManager>();
                int timeout = 10000; ;
                // Falls back to 10000 ms when the ConnectServerTimeout setting is not an integer;
                // TryParse has already set timeout to 0 at that point.
                if (!int.TryParse(manager.Parameters["ConnectServerTimeout"].GetAsString(), out timeout))
                {
                    timeout = 10000;
                }
                executor.ExecuteAction(timeout);
            }
            catch (Exception ex)
            {
                // Exceptions are logged and swallowed, so callers see only false.
                Logger.WriteLineError("Check path exist exception {0}", ex);
            }

            return exist;
        }
    }
}
