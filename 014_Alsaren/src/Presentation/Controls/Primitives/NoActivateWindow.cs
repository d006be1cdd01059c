/*
 * A window that does not take activation when clicked. Once its native handle exists,
 * OnSourceInitialized adds the WS_EX_NOACTIVATE extended style and installs a message hook that
 * answers WM_MOUSEACTIVATE with MA_NOACTIVATE. StartPreventActivate and StopPreventActivate add
 * and remove that hook, and IsPreventActivate keeps each of them from acting twice. If the window
 * is activated anyway, the hook is removed and added again. Closing removes it.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using Alsaren.Infrastructure;

namespace Alsaren.Presentation.Controls.Primitives
{
    public class NoActivateWindow : UiServiceAwareWindow
    {
        /// <summary>
        /// Win32 constants passed to GetWindowLong and SetWindowLong, or checked and returned in
        /// the message hook.
        /// </summary>
        private const int GWL_EXSTYLE = -20;
        private const int WS_EX_NOACTIVATE = 0x08000000;

        private const int WM_MOUSEACTIVATE = 0x0021;
        private const int MA_NOACTIVATE = 0x0003;

        [DllImport("user32.dll")]
        private static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll")]
        private static extern IntPtr SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        private HwndSource _hwnd;

        /// <summary>
        /// Queries the presentation source again while the cached one is null or has a zero handle,
        /// so an early call can return null and a later call picks up the real source.
        /// </summary>
        private HwndSource Hwnd
        {
            get
            {
                if (_hwnd == null || _hwnd.Handle == IntPtr.Zero)
                {
                    _hwnd = PresentationSource.FromVisual(this) as HwndSource; //解决报错 window源没有初始化问题
                }
                return _hwnd;
            }
        }

        protected bool IsPreventActivate { get; private set; }

        public NoActivateWindow()
        {
            Recover = true; //恢复IsActive属性
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            Logger.ForceWriteLine("AuditTrial: NoActivateWindow: {0} OnSourceInitialized!", Title);
            if (Hwnd != null && Hwnd.Handle != IntPtr.Zero)
            {
                // Reads the current extended style first so the OR below keeps every existing bit.
                int exStyle = GetWindowLong(Hwnd.Handle, GWL_EXSTYLE); //设置窗口不可激活的样式, 在加载时就设定好, 重复调用可能会出现问题

                SetWindowLong(Hwnd.Handle, GWL_EXSTYLE, exStyle | WS_EX_NOACTIVATE);

                StartPreventActivate();
            }

            base.OnSourceInitialized(e);
        }


        private IntPtr HwndSourceHook(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == WM_MOUSEACTIVATE)
            {
                // With handled set, the returned MA_NOACTIVATE becomes the message result and the
                // click does not activate the window; other messages return zero with handled left
                // false so normal processing continues.
                handled = true; //指示本次消息（结果）已经被处理完成
                return (IntPtr)MA_NOACTIVATE;
            }

            return IntPtr.Zero;
        }

        protected void StopPreventActivate()
        {
            // The flag is cleared only once the hook is actually removed, so a failed stop leaves
            // it set and can be retried.
            if (IsPreventActivate)
            {
                if (Hwnd != null && Hwnd.Handle != IntPtr.Zero)
                {
                    Hwnd.RemoveHook(HwndSourceHook);
                    IsPreventActivate = false;
                    Logger.ForceWriteLine("AuditTrial: NoActivateWindow: {0} StopPreventActivate!", Title);
                }
                else
                {
                    Logger.WriteLineError("NoActivateWindow :{0} stop prevent activate failed!", Title);
                }
            }
        }

        protected void StartPreventActivate()
        {
            // Prevents adding the same hook twice; the flag is set only after the hook is added.
            if (!IsPreventActivate)
            {
                if (Hwnd != null && Hwnd.Handle != IntPtr.Zero)
                {
                    Hwnd.AddHook(HwndSourceHook); //添加一个Hook处理事件
                    IsPreventActivate = true;
                    Logger.ForceWriteLine("AuditTrial: NoActivateWindow: {0} StartPreventActivate!", Title);
                }
                else
                {
                    Logger.WriteLineError("NoActivateWindow :{0} start prevent activate failed!", Title);
                }
            }
        }

        protected override void OnActivated(EventArgs e)
        {
            Logger.WriteLineError("NoActivateWindow:{0} hook lost,restart now!", Title);
            // Stop followed by start removes the hook and registers it again.
            StopPreventActivate();
            StartPreventActivate();
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // Removes the hook before the window goes away.
            StopPreventActivate();
            base.OnClosing(e);
        }
    }
}
