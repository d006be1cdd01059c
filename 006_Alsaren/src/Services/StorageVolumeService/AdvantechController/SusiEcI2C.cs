/*
 * Exposes native I2C functions from EAPI_1.dll as static P/Invoke methods, with three bus ids;
 * each call returns a uint status. The Byte* overloads need an unsafe context and a buffer that is
 * pinned, or on the stack, for the whole call, because native code reads or writes through the raw
 * pointer.
 */
using System;
using System.Runtime.InteropServices;

namespace Alsaren.Services.StorageVolumeService.AdvantechController
{
    public static class SusiEcI2C
    {
        /// <summary>
        /// Bus ids passed as the id argument of the EApi I2C calls: 0, 1 and 2.
        /// </summary>
        public const uint EapiIdI2CExternal = 0x00000000;
        public const uint EapiIdI2CLvds1 = 0x00000001;
        public const uint EapiIdI2CLvds2 = 0x00000002;

        /// <summary>
        /// SetLastError = true lets Marshal.GetLastWin32Error return the native error code right
        /// after any of these calls.
        /// </summary>
        [DllImport("EAPI_1.dll", SetLastError = true)]
        public static extern uint EApiSetI2CMode(uint dwModeFlag);

        [DllImport("EAPI_1.dll", SetLastError = true)]
        public static extern uint EApiI2CGetBusCap(uint id, ref uint pMaxBlkLen);

        [DllImport("EAPI_1.dll", SetLastError = true)]
        public static extern uint EApiI2CProbeDevice(uint id, uint addr);

        [DllImport("EAPI_1.dll", SetLastError = true)]
        public static extern uint EApiGetI2CSMBFrequency(uint id, ref uint pFreq);

        [DllImport("EAPI_1.dll", SetLastError = true)]
        public static extern uint EApiSetI2CSMBFrequency(uint id, uint freq);

        /// <summary>
        /// SusiI2CRead and SusiI2CWrite take only an address, pointer and length, with no bus id,
        /// unlike the EApiI2C calls.
        /// </summary>
        [DllImport("EAPI_1.dll", SetLastError = true)]
        public unsafe static extern uint SusiI2CRead(uint bAddr, Byte* pBytes, uint dwLen);

        [DllImport("EAPI_1.dll", SetLastError = true)]
        public unsafe static extern uint SusiI2CWrite(uint bAddr, Byte* pBytes, uint dwLen);

        /// <summary>
        /// The read side receives both the buffer's length (rBufLen) and a separate byte count to
        /// read (readBCnt), next to the write count for pWBuffer.
        /// </summary>
        [DllImport("EAPI_1.dll", SetLastError = true)]
        public unsafe static extern uint EApiI2CWriteReadRaw(uint id, uint addr, Byte* pWBuffer,
                            uint writeBCnt, Byte* pRBuffer, uint rBufLen, uint readBCnt);

        [DllImport("EAPI_1.dll", SetLastError = true)]
        public unsafe static extern uint EApiI2CReadTransfer(uint id, uint addr, uint cmd,
                            Byte* pBuffer, uint bufLen, uint byteCnt);

        [DllImport("EAPI_1.dll", SetLastError = true)]
        public unsafe static extern uint EApiI2CWriteTransfer(uint id, uint addr, uint cmd,
                            Byte* pBuffer, uint byteCnt);
    }
}
