/*
 * Reads screen size, DPI and scaling factors through GDI device-context queries, and for
 * GetScalingRatio through monitor enumeration compared with WPF's SystemParameters. Each property
 * getter opens the screen device context, queries one or two GetDeviceCaps indices and releases
 * the context before returning. Values are therefore read fresh on every access and nothing is
 * cached. WorkingArea reports the HORZRES/VERTRES size and DESKTOP the
 * DESKTOPHORZRES/DESKTOPVERTRES size, while ScaleX and ScaleY divide the latter by the former.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using vCloud.Windows.Utilities;

namespace vCloud.Windows.Helpers
{
    public static class ScreenHelper
    {
        [DllImport("user32.dll", EntryPoint = "GetDC")]
        private static extern IntPtr GetDC(IntPtr ptr);

        [DllImport("gdi32.dll", EntryPoint = "GetDeviceCaps")]
        private static extern int GetDeviceCaps(IntPtr hdc, int nIndex);

        [DllImport("user32.dll", EntryPoint = "ReleaseDC")]
        private static extern IntPtr ReleaseDC(IntPtr hWnd, IntPtr hDc);

        /// <summary>
        /// 桌面工作空间区域
        /// </summary>
        public static Size WorkingArea
        {
            get
            {
                const int HORZRES = 8;
                const int VERTRES = 10;

                // Passing IntPtr.Zero to GetDC gets the context of the whole screen; the ReleaseDC
                // below must be paired with it.
                IntPtr screenDcPtr = GetDC(IntPtr.Zero);
                Size screenSize = new Size
                {
                    Width = GetDeviceCaps(screenDcPtr, HORZRES),
                    Height = GetDeviceCaps(screenDcPtr, VERTRES)
                };
                ReleaseDC(IntPtr.Zero, screenDcPtr);
                return screenSize;
            }
        }

        /// <summary>
        /// 水平(X轴)的DPI
        /// </summary>
        public static int DpiX
        {
            get
            {
                const int LOGPIXELSX = 88;

                IntPtr screenDcPtr = GetDC(IntPtr.Zero);
                int dpi = GetDeviceCaps(screenDcPtr, LOGPIXELSX);
                ReleaseDC(IntPtr.Zero, screenDcPtr);
                return dpi;
            }
        }

        /// <summary>
        ///  垂直(Y轴)的DPI
        /// </summary>
        public static int DpiY
        {
            get
            {
                const int LOGPIXELSY = 90;
                IntPtr screenDcPtr = GetDC(IntPtr.Zero);
                int dpi = GetDeviceCaps(screenDcPtr, LOGPIXELSY);
                ReleaseDC(IntPtr.Zero, screenDcPtr);
                return dpi;
            }
        }

        /// <summary>
        /// 桌面设备协商分辨率
        /// </summary>
        public static Size DESKTOP
        {
            get
            {
                const int DESKTOPVERTRES = 117;
                const int DESKTOPHORZRES = 118;

                IntPtr screenDcPtr = GetDC(IntPtr.Zero);
                Size screenSize = new Size
                {
                    Width = GetDeviceCaps(screenDcPtr, DESKTOPHORZRES),
                    Height = GetDeviceCaps(screenDcPtr, DESKTOPVERTRES)
                };
                ReleaseDC(IntPtr.Zero, screenDcPtr);
                return screenSize;
            }
        }
        /// <summary>
        /// Desktop width over reported width: with DESKTOPHORZRES 2880 and HORZRES 1920 the ratio
        /// is 1.5, and equal values give 1.
        /// </summary>
        public static float ScaleX
        {
            get
            {
                const int DESKTOPHORZRES = 118;
                const int HORZRES = 8;
                IntPtr screenDcPtr = GetDC(IntPtr.Zero);
                int deskTopHorzres = GetDeviceCaps(screenDcPtr, DESKTOPHORZRES);
                int horzres = GetDeviceCaps(screenDcPtr, HORZRES);
                var ratio = (float)GetDeviceCaps(screenDcPtr, DESKTOPHORZRES) / GetDeviceCaps(screenDcPtr, HORZRES);
                ReleaseDC(IntPtr.Zero, screenDcPtr);
                return ratio;
            }
        }

        /// <summary>
        /// Same ratio vertically, e.g. DESKTOPVERTRES 1620 over VERTRES 1080 gives 1.5.
        /// </summary>
        public static float ScaleY
        {
            get
            {
                const int DESKTOPVERTRES = 117;
                const int VERTRES = 10;
                IntPtr screenDcPtr = GetDC(IntPtr.Zero);
                var ratio = (float)GetDeviceCaps(screenDcPtr, DESKTOPVERTRES) / GetDeviceCaps(screenDcPtr, VERTRES);
                ReleaseDC(IntPtr.Zero, screenDcPtr);
                return ratio;
            }
        }

        /// <summary>
        /// Divides the primary monitor's height from monitor enumeration by
        /// SystemParameters.PrimaryScreenHeight, e.g. 1620 / 1080 = 1.5; returns 1 when either
        /// value is not positive, such as when no primary monitor was reported.
        /// </summary>
        public static double GetScalingRatio()
        {
            var logicalHeight = GetLogicalHeight();
            var actualHeight = GetActualHeight();

            if (logicalHeight > 0 && actualHeight > 0)
            {
                return logicalHeight / actualHeight;
            }

            return 1;
        }

        private static double GetActualHeight()
        {
            return SystemParameters.PrimaryScreenHeight;
        }

        private static double GetLogicalHeight()
        {
            double logicalHeight = 0;
            // The callback runs once per monitor and returns true so enumeration continues; only
            // the monitor flagged MONITORINFOF_PRIMARY writes logicalHeight, so with several
            // monitors the result still comes from the primary one.
            WindowsMonitorAPI.MonitorEnumProc callback = (IntPtr m, IntPtr h, IntPtr lm, IntPtr lp) =>
            {
                WindowsMonitorAPI.MONITOPINFOEX monitorInfo = new WindowsMonitorAPI.MONITOPINFOEX();
                WindowsMonitorAPI.GetMonitorInfo(new System.Runtime.InteropServices.HandleRef(null, m), monitorInfo);
                if ((monitorInfo.dwFlags & WindowsMonitorAPI.MONITORINFOF_PRIMARY) != 0)
                {
                    // Height of the monitor rectangle, bottom minus top, e.g. 1620 - 0 = 1620.
                    logicalHeight = monitorInfo.rcMonitor.bottom - monitorInfo.rcMonitor.top;
                }
                return true;
            };
            WindowsMonitorAPI.EnumDisplayMonitors(WindowsMonitorAPI.NullHandleRef, null, callback, IntPtr.Zero);
            return logicalHeight;
        }
    }
}
