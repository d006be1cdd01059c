/*
 * Ties the touch digitizer and its companion mouse device to monitors by writing values, keyed by
 * device id, under the Wisp\Pen\Digimon registry key. If any value changed, it then broadcasts
 * WM_SETTINGCHANGE. Device ids come from TouchDevice.ParseTouchDevices, and the touch monitor's
 * maximum touch count is set here as well.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using Alsaren.Infrastructure;

namespace Alsaren.Services.StorageVolumeService.Utilities
{
    public static class Multidigimon
    {
        /// <summary>
        /// Prefixes put in front of device ids to build registry value names. For example, touch id
        /// "ABC" becomes value "20-ABC", holding the touch monitor's device path.
        /// </summary>
        const string RegistryPrefixTouch = "20-";
        const string RegistryPrefixMouse = "30-";


        const string DigimonRegistryPath = "HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\Wisp\\Pen\\Digimon";
        private static readonly IntPtr HWND_BROADCAST = new IntPtr(0xffff);
        private static readonly IntPtr WM_SETTINGCHANGE = new IntPtr(0x1a);

        [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern IntPtr SendMessageTimeout(IntPtr hWnd, uint Msg, UIntPtr wParam, UIntPtr lParam,
                                                        SendMessageTimeoutFlags fuFlags, uint uTimeout, out UIntPtr lpdwResult);

        private enum SendMessageTimeoutFlags : uint
        {
            SMTO_NORMAL = 0,
            SMTO_BLOCK = 0x1,
            SMTO_ABORTIFHUNG = 0x2,
            SMTO_NOTIMEOUTIFNOTHUNG = 0x8
        }

        public static void MapDigitizerToMonitor(MonitorInfo mainMonitor, MonitorInfo touchMonitor,out bool isHaveTouchPanel)
        {
            isHaveTouchPanel = false;
            var touchDevices = TouchDevice.ParseTouchDevices();
            foreach (var keyValuePair in touchDevices)
            {
                Logger.ForceWriteLine("TouchDeviceType:{0} DeviceId:{1}", keyValuePair.Key, keyValuePair.Value);
            }
            string touchDeviceId;
            // Nothing is mapped unless a non-empty Touch id exists; a Mouse id on its own is only
            // logged.
            if (touchDevices.TryGetValue(TouchDeviceType.Touch, out touchDeviceId)&&!string.IsNullOrEmpty(touchDeviceId))
            {
                Dictionary<string,string> registryValues = new Dictionary<string, string>();
                // Reported true as soon as a touch id is found, even when there is no touch
                // monitor to map it to.
                isHaveTouchPanel = true;
                
               if(touchMonitor!=null)
               {
                    touchMonitor.MaximumTouches = TouchDevice.GetMAXIMUMTOUCHES();
                    Logger.ForceWriteLine("TouchMonitor MaximumTouches:{0}", touchMonitor.MaximumTouches);
                    registryValues[RegistryPrefixTouch+ touchDeviceId] = touchMonitor.MonitorDevicePath;
               }

                string mouseDeviceId;
                // The mouse entry maps to the main monitor. It is added only when a main monitor
                // was passed in and a non-empty Mouse id was found.
                if (mainMonitor!=null&&touchDevices.TryGetValue(TouchDeviceType.Mouse, out mouseDeviceId) && !string.IsNullOrEmpty(mouseDeviceId))
                {
                    registryValues[RegistryPrefixMouse +mouseDeviceId] = mainMonitor.MonitorDevicePath;
                }

                var isSameSetting = true;
                try
                {
                    foreach (var keyValuePair in registryValues)
                    {
                        var registryValue = Registry.GetValue(DigimonRegistryPath, keyValuePair.Key, string.Empty) as string;
                        // Values are compared case-insensitively and written only when they
                        // differ, so a mapping that is already correct causes no write and no
                        // broadcast.
                        if (!string.Equals(registryValue,keyValuePair.Value,StringComparison.OrdinalIgnoreCase))
                        {
                            Registry.SetValue(DigimonRegistryPath, keyValuePair.Key, keyValuePair.Value);
                            Logger.ForceWriteLine("Monitor settings changed! DigimonRegistryPath:{0}, key: {1}, old value:{2}, new value:{3}",
                              DigimonRegistryPath, keyValuePair.Key, registryValue, keyValuePair.Value);
                            isSameSetting = false;
                        }

                    }
                }
                catch (Exception ex)
                {
                    // An exception, such as denied access to HKEY_LOCAL_MACHINE, ends the loop.
                    // Values written before it stay in the registry, and the broadcast still
                    // follows if any of them changed.
                    Logger.WriteLineError("Failed update registry for MapDigitizerToMonitor.ex:{0}",ex.Message);
                }

                if (!isSameSetting)
                {
                    Notify_SettingChanged();
                }
            }
            else
            {
                Logger.WriteLineError("Failed parse TouchDevice id!");
            }
        }

        private static void Notify_SettingChanged()
        {

            UIntPtr dwRet;
            // Broadcasts to all top-level windows, waiting up to 1000 ms on each. The result in
            // dwRet is not inspected.
            SendMessageTimeout(HWND_BROADCAST, (uint)WM_SETTINGCHANGE.ToInt32(), UIntPtr.Zero,
                                 UIntPtr.Zero, SendMessageTimeoutFlags.SMTO_NORMAL, 1000, out dwRet);
        }
    }
}
