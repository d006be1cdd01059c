/*
 * Declares the native entry points used for DDC/CI monitor control and for error formatting.
 * MonitorFromPoint and the dxva2 functions turn a screen point into a logical monitor, list its
 * physical monitors, read and write VCP features and release the handles; the gdi32 DDCCI
 * functions take that physical monitor handle and return a uint status where 0 means success,
 * unlike the dxva2 ones that return bool. The kernel32 functions load and free a module and format
 * and free message text. Every import sets SetLastError, so callers can read
 * Marshal.GetLastWin32Error right after a call.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using Alsaren.Services.StorageVolumeService.Mccs.DataTypes;

namespace Alsaren.Services.StorageVolumeService.Mccs
{
    /// <summary>
    /// Holds only static extern members; the class has no access modifier, so it is internal and
    /// only code in this assembly can call them.
    /// </summary>
    class Win32
    {
        #region DXVA2.dll
        /// <summary>
        /// System.Drawing.Point holds two ints, matching the native POINT layout, so it is passed
        /// by value as the pt argument.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        public static extern IntPtr MonitorFromPoint(
            System.Drawing.Point pt,
            MonitorDefaultToFlags dwFlags);

        /// <summary>
        /// 获得物理显示器的数量
        /// </summary>
        /// <param name="hMonitor"></param>
        /// <param name="pdwNumberOfPhysicalMonitors"></param>
        /// <returns></returns>
        [DllImport("dxva2.dll", SetLastError = true)]
        public static extern bool GetNumberOfPhysicalMonitorsFromHMONITOR(IntPtr hMonitor, ref uint pdwNumberOfPhysicalMonitors);

        /// <summary>
        /// 获得物理显示器句柄
        /// </summary>
        /// <param name="hMonitor">句柄</param>
        /// <param name="dwPhysicalMonitorArraySize">数量</param>
        /// <param name="pPhysicalMonitorArray">物理显示器数组</param>
        /// <returns></returns>
        [DllImport("dxva2.dll", SetLastError = true)]
        public static extern bool GetPhysicalMonitorsFromHMONITOR(
            IntPtr hMonitor,
            uint dwPhysicalMonitorArraySize,
            [Out] PhysicalMonitor[] pPhysicalMonitorArray);

        /// <summary>
        /// 释放物理显示器
        /// </summary>
        /// <param name="hMonitor"></param>
        /// <returns></returns>
        [DllImport("dxva2.dll", SetLastError = true)]
        public static extern bool DestroyPhysicalMonitor(IntPtr hMonitor);

        /// <summary>
        /// 设置VCP属性值
        /// </summary>
        /// <param name="hMonitor"></param>
        /// <param name="dwVcpCode"></param>
        /// <param name="dwNewValue"></param>
        /// <returns></returns>
        [DllImport("dxva2.dll", SetLastError = true)]
        public static extern bool SetVCPFeature([In] IntPtr hMonitor, uint dwVcpCode, uint dwNewValue);

        /// <summary>
        /// 获取VCP属性值.
        /// </summary>
        /// <param name="hMonitor"></param>
        /// <param name="dwVcpCode"></param>
        /// <param name="pvct"></param>
        /// <param name="pdwCurrentValue"></param>
        /// <param name="pdwMaximumValue"></param>
        /// <returns></returns>
        [DllImport("dxva2.dll", SetLastError = true)]
        public static extern bool GetVCPFeatureAndVCPFeatureReply(
            [In] IntPtr hMonitor, [In] uint dwVcpCode, MonitorVcpCodeType pvct,
            ref uint pdwCurrentValue, ref uint pdwMaximumValue);
        #endregion

        #region GDI32.dll
        //DDC/CI -获取能力字符串长度
        [DllImport("gdi32.dll", SetLastError = true)]
        public static extern uint DDCCIGetCapabilitiesStringLength([In] IntPtr hMonitor, ref uint pdwLength);

        //DDC/CI -获取能力字符串
        [DllImport("gdi32.dll", SetLastError = true)]
        public static extern uint DDCCIGetCapabilitiesString(
            [In] IntPtr hMonitor,
            StringBuilder pszString,
            uint dwLength);

        //DDC/CI - 返回指定的VCP的当前值和最大值
        [DllImport("gdi32.dll", SetLastError = true)]
        public static extern uint DDCCIGetVCPFeature(
            [In] IntPtr hMonitor, [In] uint dwVcpCode,
            MonitorVcpCodeType pvct, ref uint pdwCurrentValue, ref uint pdwMaximumValue);

        // 调用成功则指根据最新的设置调整显示器
        [DllImport("gdi32.dll", SetLastError = true)]
        public static extern uint DDCCISaveCurrentSettings([In] IntPtr hMonitor);
        #endregion

        #region kernel32.dll

        // 加载库文件
        [DllImport("kernel32", SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern IntPtr LoadLibrary(string lpFileName);

        // 卸载库文件
        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool FreeLibrary(IntPtr hModule);

        // 释放消息占用的内存空间
        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern IntPtr LocalFree(IntPtr hMem);

        // 获得指定模块中的信息(不会包含结束符)
        [DllImport("Kernel32.dll", SetLastError = true)]
        public static extern uint FormatMessage(
           FormatMessageFlags dwFlags, IntPtr lpSource,
        uint dwMessageId, uint dwLanguageId, ref IntPtr lpBuffer, uint nSize, IntPtr pArguments);
        #endregion
    }
}
