using System;
using System.IO;
using CefSharp;
using Alsaren.IUS.Common.Log;

namespace vCloud.Windows.Utilities
{
    /// <summary>
    /// Starts and stops the browser engine the client's web pages need, once for the process:
    /// Initialize before the first browser is made, Shutdown when the client ends. The engine runs
    /// from the runtime DatFileDecompression unpacks to Commons\CefSharp\x64 (or x86).
    /// </summary>
    public static class ThirdPartDependencyInitializer
    {
        private static readonly object Locker = new object();

        public static void Initialize()
        {
            lock (Locker)
            {
                if (Cef.IsInitialized)
                {
                    return;
                }
                var runtimeFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Commons", "CefSharp", Environment.Is64BitProcess ? "x64" : "x86");
                var settings = new CefSettings
                {
                    BrowserSubprocessPath = Path.Combine(runtimeFolder, "CefSharp.BrowserSubprocess.exe"),
                    CachePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "vCloud", "CefCache")
                };
                if (!Cef.Initialize(settings))
                {
                    Logger.WriteLineError("Browser engine initialize failed");
                }
            }
        }

        public static void Shutdown()
        {
            lock (Locker)
            {
                if (Cef.IsInitialized)
                {
                    Cef.Shutdown();
                }
            }
        }
    }
}
