// Stand-in for CefSharp's global engine object and its settings. The Chromium engine is an
// outside program that is not rebuilt: Initialize records the settings and marks the engine
// started, Shutdown marks it stopped; no browser process runs.
namespace CefSharp
{
    public class CefSettings
    {
        public string BrowserSubprocessPath { get; set; }

        public string CachePath { get; set; }
    }

    public static class Cef
    {
        public static bool IsInitialized { get; private set; }

        public static CefSettings Settings { get; private set; }

        public static bool Initialize(CefSettings settings)
        {
            if (IsInitialized)
            {
                return false;
            }
            Settings = settings;
            IsInitialized = true;
            return true;
        }

        public static void Shutdown()
        {
            IsInitialized = false;
        }
    }
}
