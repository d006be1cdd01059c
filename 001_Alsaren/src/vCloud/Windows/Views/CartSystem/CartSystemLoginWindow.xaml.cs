/*
 * Shows the cart-system login window and, once it has loaded, tries to bring a program to the
 * front when the machine reports no internet connection. OnLoaded activates the window, clears
 * Topmost, then calls AutoStartUpExe. AutoStartUpExe reads a program name from the first line of a
 * fixed text file and polls for a matching process on a worker thread, so the UI thread is not
 * held up by the wait.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using vCloud.Windows.CartSystem;

namespace vCloud.Windows.Views.CartSystem
{
    /// <summary>
    /// CartSystemLoginWindow.xaml 的交互逻辑
    /// </summary>
    public partial class CartSystemLoginWindow : ModalWindow
    {
        public CartSystemLoginWindow() : base(true)
        {
            this.InitializeComponent();
            // The as-cast leaves Source null if the resource is not a BitmapImage; FindResource
            // itself throws when the key is missing.
            LogoImage.Source = this.FindResource("BlueLogoBitmap") as System.Windows.Media.Imaging.BitmapImage;
        }

        protected override void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            base.OnLoaded(sender, routedEventArgs);
            this.Activate();
            // Topmost is cleared only after activation, so windows opened later, such as the
            // program raised below, can sit above this one.
            this.Topmost = false;
            this.AutoStartUpExe();
        }

        private void AutoStartUpExe()
        {
            int netState;
            // The lookup runs only when the WinINet check reports no connection; a connected
            // machine skips it entirely.
            if (!InternetGetConnectedState(out netState, 0))
            {
                if (System.IO.File.Exists(@"D:\AutoStartUpScript.txt"))
                {
                    string appName = string.Empty;
                    using (System.IO.StreamReader streamReader = new System.IO.StreamReader(@"D:\AutoStartUpScript.txt", System.Text.Encoding.UTF8))
                    {
                        appName = streamReader.ReadLine();
                    }
                    if (!string.IsNullOrEmpty(appName))
                    {
                        // Everything from the first ".exe" onward is cut because
                        // GetProcessesByName expects a name without its extension; e.g. "Tool.exe
                        // /x" becomes "Tool".
                        if (appName.Contains(".exe"))
                        {
                            appName = appName.Substring(0, appName.IndexOf(".exe"));
                        }
                        //异步等待程序启动
                        Task.Run(() =>
                        {
                            System.Diagnostics.Process[] appprocess;
                            var index = 0;
                            // At most two checks: check, sleep 1 s, check again, sleep 1 s. A
                            // match on either check ends the loop early; otherwise appprocess
                            // keeps the empty second result.
                            do
                            {
                                appprocess = System.Diagnostics.Process.GetProcessesByName(appName);
                                if (appprocess.Length > 0)
                                {
                                    break;
                                }
                                index++;
                                //等待2s还是没有检测到程序启动
                                Thread.Sleep(1000);
                            } while (index < 2);

                            // The name goes to AutoStartupManager only when a matching process was
                            // found.
                            if (appprocess.Length > 0)
                            {
                                AutoStartupManager.SetForeground(appName);
                            }
                        });
                    }
                }
            }
        }

        private void OnCartSystemLoginKeyDown(object sender, KeyEventArgs e)
        {
            // Alt+Space is marked handled so it goes no further and the window's system menu is
            // not opened by it.
            if (Keyboard.Modifiers == ModifierKeys.Alt && e.SystemKey == Key.Space)
            {
                e.Handled = true;
            }
        }

        #region wininet方法
        /// <summary>
        /// Returns true when WinINet reports a connection; the flags written to the out value are
        /// not used here.
        /// </summary>
        [DllImport("wininet.dll")]
        private static extern bool InternetGetConnectedState(out int conn, int val);
        #endregion
    }
}
