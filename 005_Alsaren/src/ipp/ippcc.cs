/*
 * Declares five native IPP colour conversions of 8-bit pixel regions between packed BGR/RGB,
 * separate planes and grey. Nothing is checked on the managed side: callers supply pointers, row
 * steps and sizes, and must read the returned IppStatus.
 */
using System;
using System.Runtime.InteropServices;
using Alsaren.MathLib;

namespace Alsaren.ipp
{
    /// <summary>
    /// P/Invoke bindings into the native ippcc (colour conversion) library, declared with the
    /// argument types the image process implementation passes.
    /// </summary>
    internal class ippcc
    {
        internal const string libname = "ippcc-8.0.dll";

        /// <summary>
        /// In each call the int arguments are row steps in bytes, an IntPtr[] holds one pointer per
        /// plane, and IppiSize is the region's width and height in pixels.
        /// </summary>
        [DllImport(libname, EntryPoint = "ippiBGRToHLS_8u_AC4P4R")]
        public static extern IppStatus ippiBGRToHLS_8u_AC4P4R(IntPtr p0, int p1, IntPtr[] p2, int p3, IppiSize p4);

        [DllImport(libname, EntryPoint = "ippiBGRToHLS_8u_C3P3R")]
        public static extern IppStatus ippiBGRToHLS_8u_C3P3R(IntPtr p0, int p1, IntPtr[] p2, int p3, IppiSize p4);

        [DllImport(libname, EntryPoint = "ippiHLSToBGR_8u_AP4C4R")]
        public static extern IppStatus ippiHLSToBGR_8u_AP4C4R(IntPtr[] p0, int p1, IntPtr p2, int p3, IppiSize p4);

        [DllImport(libname, EntryPoint = "ippiHLSToBGR_8u_P3C3R")]
        public static extern IppStatus ippiHLSToBGR_8u_P3C3R(IntPtr[] p0, int p1, IntPtr p2, int p3, IppiSize p4);

        [DllImport(libname, EntryPoint = "ippiRGBToGray_8u_AC4C1R")]
        public static extern IppStatus ippiRGBToGray_8u_AC4C1R(IntPtr p0, int p1, IntPtr p2, int p3, IppiSize p4);
    }
}
