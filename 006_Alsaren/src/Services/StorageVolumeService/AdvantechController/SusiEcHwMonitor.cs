/*
 * Groups hardware-monitor index lists with two native calls into EAPI_1.dll. Each call returns a
 * uint status and writes its result through a ref argument, so callers pass a variable that
 * receives the value.
 */
using System.Runtime.InteropServices;

namespace Alsaren.Services.StorageVolumeService.AdvantechController
{
    public static class SusiEcHwMonitor
    {
        public enum FanList
        {
            Fcpu = 0,
            Fsys = 1,
            F3Rd = 2,
            FCount = 3
        }

        public enum OtherList
        {
            Ocurrent = 0,
            Opower = 1,
            OCount = 2
        }

        public enum TempList
        {
            Tcpu = 0,
            Taux = 1,
            Tsys = 2,
            Count = 3
        }

        /// <summary>
        /// Like the other lists, it ends with a count member equal to the number of entries before
        /// it: VCount is 12 for Vcore through Vcoreb. That makes it usable as an array length or
        /// loop bound.
        /// </summary>
        public enum VoltList
        {
            Vcore = 0,
            V25 = 1,
            V33 = 2,
            Vbat = 3,
            V50 = 4,
            V5Sb = 5,
            V120 = 6,
            Vdc = 7,
            Vdcstby = 8,
            Bat = 9,
            V33S5 = 10,
            Vcoreb = 11,
            VCount = 12
        }

        /// <summary>
        /// Without SetLastError, Marshal.GetLastWin32Error reports nothing tied to this call.
        /// </summary>
        [DllImport("EAPI_1.dll")]
        public static extern uint EApiHWMGetFanCount(ref uint pFanCount);

        [DllImport("EAPI_1.dll")]
        public static extern uint EApiHWMGetCaps(uint id, ref uint pCapability);
    }
}
