/*
 * Detects a program that has newly registered itself to start with Windows, and brings the window
 * of a named process to the front. The constructor snapshots the value names under the Run keys of
 * both HKEY_LOCAL_MACHINE and HKEY_CURRENT_USER, in both the native and the WOW6432Node view.
 * DetectNewAutoStartupApp later re-reads the same keys, compares them with that snapshot and
 * resolves the new entry's command line to an existing executable path. SetForeground works
 * through static state: it stores the target process id, lets the EnumWindows callback record the
 * first matching window handle, and then activates that window.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using Alsaren.IUS.Common.Network;

namespace vCloud.Windows.CartSystem
{
    /// <summary>
    ///     自动启动Item
    /// </summary>
    public struct RegistItem
    {
        /// <summary>
        ///     注册项名称
        /// </summary>
        public string Key;

        /// <summary>
        ///     注册项对应的程序路径
        /// </summary>
        public string Path;

        /// <summary>
        ///     是否有数据
        /// </summary>
        public bool HasValue => !string.IsNullOrWhiteSpace(Key) && !string.IsNullOrWhiteSpace(Path);
    }

    /// <summary>
    ///     自动启动管理器
    /// </summary>
    public class AutoStartupManager
    {
        /// <summary>
        /// Shape of the callback that EnumWindows invokes once per top-level window; returning
        /// false ends the enumeration.
        /// </summary>
        private delegate bool WndEnumProc(int hWnd, int lParam);

        /// <summary>
        /// The Run key as seen by 32-bit programs on 64-bit Windows; a hive that lacks it just
        /// yields an empty name list.
        /// </summary>
        private const string x86Node = @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Run";
        private const string x64Node = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Run";

        /// <summary>
        /// Held in a static field so the delegate handed to native code stays referenced while
        /// EnumWindows calls back into it.
        /// </summary>
        private static WndEnumProc _wndEnumProc = EnumWindowProc;

        /// <summary>
        /// Shared between SetForeground and EnumWindowProc: the process id to look for and the
        /// window handle found for it.
        /// </summary>
        private static int _processId, _windowHandle;

        /// <summary>
        /// Maps each Run key path to the value names present in HKEY_CURRENT_USER when this
        /// instance was built; it is not refreshed afterwards.
        /// </summary>
        private Dictionary<string, string[]> _currentUserDic;

        /// <summary>
        ///     构造方法
        /// </summary>
        public AutoStartupManager()
        {
            //s64位注册表路径在x86下也会多一项SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Run

            _localMachineDic = new Dictionary<string, string[]>
            {
                {x86Node, GetAutoStartupRegistNames(x86Node, Registry.LocalMachine)},
                {x64Node, GetAutoStartupRegistNames(x64Node, Registry.LocalMachine)}
            };

            _currentUserDic = new Dictionary<string, string[]>
            {
                {x86Node, GetAutoStartupRegistNames(x86Node, Registry.CurrentUser)},
                {x64Node, GetAutoStartupRegistNames(x64Node, Registry.CurrentUser)}
            };
        }

        private Dictionary<string, string[]> _localMachineDic { get; }

        [DllImport("user32.dll")]
        private static extern int EnumWindows(WndEnumProc lpEnumFunc, int lParam);

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern int GetWindowThreadProcessId(int hwnd, out int ID);

        [DllImport("user32.dll")]
        private static extern bool SetForegroundWindow(int hWnd);

        /// <summary>
        ///     显示指定进程的窗口
        /// </summary>
        /// <param name="processName"></param>
        public static void SetForeground(string processName)
        {
            // Only the first process with this name is considered; when none is running, nothing
            // happens.
            var p = Process.GetProcessesByName(processName).FirstOrDefault();
            if (p != null)
            {
                _processId = p.Id;
                // Runs EnumWindowProc synchronously for each top-level window until one owned by
                // _processId is found.
                EnumWindows(_wndEnumProc, 0);
                if (_processId != 0 && _windowHandle != 0)
                {
                    SetForegroundWindow(_windowHandle);
                }
            }
        }

        /// <summary>
        ///     识别新的程序自动启动程序
        /// </summary>
        /// <returns></returns>
        public RegistItem DetectNewAutoStartupApp()
        {
            var result = new RegistItem();

            //遍历LocalMachine，发现当前是否存在新的程序是自动启动的
            foreach (var item in _localMachineDic)
            {
                var currentRegistNames = GetAutoStartupRegistNames(item.Key, Registry.LocalMachine);
                // The search runs only when the count has grown, so a key where one entry was
                // removed and another added reports nothing. Example: snapshot {A, B}, now {A, B,
                // C}, and C is returned.
                if (currentRegistNames.Length > item.Value.Length)
                    foreach (var x in currentRegistNames)
                        if (!item.Value.Contains(x))
                        {
                            // The first new name wins, and HKEY_LOCAL_MACHINE is searched before
                            // HKEY_CURRENT_USER; because the snapshot stays unchanged, the same
                            // entry is reported again on later calls.
                            result.Key = x;
                            result.Path = ResolutionPath(GetRegistData(item.Key, x, Registry.LocalMachine));
                            return result;
                        }
            }

            //遍历CurrentUser，发现当前是否存在新的程序是自动启动的
            foreach (var item in _currentUserDic)
            {
                var currentRegistNames = GetAutoStartupRegistNames(item.Key, Registry.CurrentUser);
                if (currentRegistNames.Length > item.Value.Length)
                    foreach (var x in currentRegistNames)
                        if (!item.Value.Contains(x))
                        {
                            result.Key = x;
                            result.Path = ResolutionPath(GetRegistData(item.Key, x, Registry.CurrentUser));
                            return result;
                        }
            }


            // No new entry was found: Key and Path stay null, so HasValue is false.
            return result;
        }

        /// <summary>
        /// Turns a Run value's command line into an executable path. Example: "C:\App\a.exe" -min
        /// is cut after the first .exe to "C:\App\a.exe, then the quotes are trimmed to
        /// C:\App\a.exe. The .exe match is case-sensitive, and any result that is not an existing
        /// file becomes empty.
        /// </summary>
        private string ResolutionPath(string path)
        {
            var result = path;
            if (!string.IsNullOrWhiteSpace(result))
            {
                if (result.Contains(".exe")) result = result.Substring(0, result.IndexOf(".exe") + 4);
                if (result.Contains("\"")) result = result.Trim('\"');
            }
            if (!File.Exists(result))
            {
                result = string.Empty;
            }

            return result;
        }

        private string GetRegistData(string itemKey, string name, RegistryKey parent)
        {
            using (var sKey = parent.OpenSubKey(itemKey))
            {
                if (sKey != null)
                {
                    // Reads the named value and converts it to text for ResolutionPath.
                    return sKey.GetValue(name).ToString();
                }
            }

            return string.Empty;
        }

        private static bool EnumWindowProc(int hWnd, int lParam)
        {
            // Finds which process owns this window and stops the enumeration at the first match.
            GetWindowThreadProcessId(hWnd, out var processId);
            if (_processId == processId)
            {
                _windowHandle = hWnd;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns the value names under a Run key, or an empty array when the key cannot be
        /// opened.
        /// </summary>
        private static string[] GetAutoStartupRegistNames(string name, RegistryKey parent)
        {
            using (var key = parent.OpenSubKey(name))
            {
                if (key != null)
                {
                    return key.GetValueNames();
                }
            }

            return new string[0];
        }
    }
}
