/*
 * Restarts the application by writing a VBScript next to the executable and launching it with
 * wscript. The script text comes from an embedded resource template, filled with the application
 * path and name. This method only starts the script; it does not end the current process.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using Alsaren.IUS.Common.Log;

namespace vCloud.Windows.Helpers
{
    public static class AppRestartHelper
    {
        #region Restart

        public static void Restart()
        {
            Logger.WriteLineInfo("APP restarting");
            var filePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "StartScript.vbs");
            try
            {
                if (File.Exists(filePath))
                {
                    File.Delete(filePath);
                }

                // The resource name is built from the part of the assembly's full name before the
                // first comma, followed by ".Resources.Files.StartScript.vbs".
                var assembly = Assembly.GetEntryAssembly();
                var name = assembly.FullName.Split(',')[0];
                using (var stream = assembly.GetManifestResourceStream(name + ".Resources.Files.StartScript.vbs"))
                {
                    if (stream == null)
                    {
                        throw new NullReferenceException("Can not find StartScript");
                    }

                    using (var reader = new StreamReader(stream))
                    {
                        var appBase = AppDomain.CurrentDomain.SetupInformation.ApplicationBase;
                        var appName = AppDomain.CurrentDomain.SetupInformation.ApplicationName;
                        var path = Path.Combine(appBase, appName);
                        // The template is a format string: {0} receives the full executable path
                        // and {1} the application name. Any literal braces in the script must be
                        // doubled. Otherwise string.Format throws, and the exception is only
                        // logged by the catch below.
                        var content = string.Format(reader.ReadToEnd(), path, appName);
                        // The test looks at the script path, not its content. Paths with CJK
                        // ideographs are written in the system ANSI code page. All others are
                        // written as UTF-16 with a byte-order mark.
                        if (HasChinese(filePath))
                        {
                            File.WriteAllBytes(filePath, Encoding.Default.GetBytes(content));
                        }
                        else
                        {
                            File.WriteAllText(filePath, content, Encoding.Unicode);
                        }
                    }
                }

                // The script path is quoted so that paths containing spaces reach wscript as a
                // single argument. The process is not waited on.
                var vbsRestart = new Process
                {
                    StartInfo = new ProcessStartInfo
                    {
                        FileName = "wscript.exe",
                        Arguments = "\"" + filePath + "\"",
                        CreateNoWindow = true,
                        UseShellExecute = false
                    }
                };
                vbsRestart.Start();
            }
            catch (Exception ex)
            {
                // Every failure, including a missing resource, is logged and swallowed, so callers
                // get no signal that the restart did not happen.
                Logger.WriteLineError($"restart app ex:{ex}");
            }
        }

        private static bool HasChinese(string str)
        {
            // Matches one character in U+4E00 to U+9FA5 anywhere in the string. A new Regex is
            // built on each call.
            return new Regex("[\u4e00-\u9fa5]").IsMatch(str);
        }

        #endregion
    }
}
