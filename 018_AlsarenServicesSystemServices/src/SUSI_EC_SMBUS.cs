/*
 * Declares native functions from EAPI_1.dll for plain and EC SMBus transfers and for reading a
 * GPIO level. Each function returns a UInt32 status whose codes are not interpreted here. Read
 * results come back through ref parameters or caller-supplied pointers. The block and multi-byte
 * functions take raw byte pointers, so callers must use unsafe code and keep the buffers pinned
 * for the whole call. Because P/Invoke binds lazily, a missing DLL or entry point surfaces only
 * when a function is first called.
 */
using System;
using System.Runtime.InteropServices;

namespace Alsaren.Services.SystemServices
{
    class SUSI_EC_SMBUS
    {
        [DllImport("EAPI_1.dll")]
        public static extern UInt32 SusiSMBusReset();

        [DllImport("EAPI_1.dll")]
        public static extern UInt32 SusiSMBusScanDevice(byte bAddr_7);

        [DllImport("EAPI_1.dll")]
        public static extern UInt32 SusiSMBusReadQuick(byte bAddr);

        [DllImport("EAPI_1.dll")]
        public static extern UInt32 SusiSMBusWriteQuick(byte bAddr);

        /// <summary>
        /// The ref parameter passes the address of the caller's byte, so the native side writes the
        /// received value straight into it.
        /// </summary>
        [DllImport("EAPI_1.dll")]
        public static extern UInt32 SusiSMBusReceiveByte(byte bAddr, ref byte pDataByte);

        [DllImport("EAPI_1.dll")]
        public static extern UInt32 SusiSMBusSendByte(byte bAddr, byte bData);

        [DllImport("EAPI_1.dll")]
        public static extern UInt32 SusiSMBusReadByte(byte bAddr, byte bReg, ref byte pDataByte);

        [DllImport("EAPI_1.dll")]
        public static extern UInt32 SusiSMBusWriteByte(byte bAddr, byte bReg, byte bData);

        /// <summary>
        /// The word read writes a 16-bit value through the ref argument; its byte order is decided
        /// natively.
        /// </summary>
        [DllImport("EAPI_1.dll")]
        public static extern UInt32 SusiSMBusReadWord(byte bAddr, byte bReg, ref UInt16 pDataWord);

        [DllImport("EAPI_1.dll")]
        public static extern UInt32 SusiSMBusWriteWord(byte bAddr, byte bReg, UInt16 wData);

        [DllImport("EAPI_1.dll")]
        public static extern UInt32 SusiECSMBusWriteByte(byte bAddr, byte bReg, byte bData);

        [DllImport("EAPI_1.dll")]
        public static extern UInt32 SusiECSMBusWriteWord(byte bAddr, byte bReg, UInt16 wData);

        [DllImport("EAPI_1.dll")]
        public static extern UInt32 SusiECSMBusReceiveByte(byte bAddr, ref byte pDataByte);

        [DllImport("EAPI_1.dll")]
        public static extern UInt32 SusiECSMBusSendByte(byte bAddr, byte bData);

        [DllImport("EAPI_1.dll")]
        public static extern UInt32 SusiECSMBusWriteQuick(byte bAddr);

        [DllImport("EAPI_1.dll")]
        public static extern UInt32 SusiECSMBusReadQuick(byte bAddr);

        [DllImport("EAPI_1.dll")]
        public static extern UInt32 SusiECSMBusScanDevice(byte bAddr_7);

        /// <summary>
        /// Both the buffer and ByteCount are passed as pointers, unlike the write variant, which
        /// takes the count by value. The buffer must be fixed and large enough for the transfer.
        /// </summary>
        [DllImport("EAPI_1.dll")]
        public static extern unsafe UInt32 SusiSMBusReadBlock(byte SlaveAddress, byte RegisterOffset, byte* Result,  byte* ByteCount);

        [DllImport("EAPI_1.dll")]
        public static extern unsafe UInt32 SusiSMBusWriteBlock(byte SlaveAddress, byte RegisterOffset, byte* Result, byte  ByteCount);

        [DllImport("EAPI_1.dll")]
        public static extern UInt32 SusiECSMBusReadByte(byte bAddr, byte bReg, ref byte pDataByte);

        /// <summary>
        /// This multi-byte read takes ByteCount by value, so the caller must size the pinned buffer
        /// to at least that many bytes.
        /// </summary>
        [DllImport("EAPI_1.dll")]
        public static extern unsafe UInt32 SusiECSMBusReadByteMulti(byte SlaveAddress, byte RegisterOffset, byte* Result, byte ByteCount);

        [DllImport("EAPI_1.dll")]
        public static extern UInt32 SusiECSMBusReadWord(byte bAddr, byte bReg, ref UInt16 pDataWord);

        [DllImport("EAPI_1.dll")]
        public static extern unsafe UInt32 SusiECSMBusWriteByteMulti(byte SlaveAddress, byte RegisterOffset, byte* Result, byte ByteCount);

        [DllImport("EAPI_1.dll")]
        public static extern unsafe UInt32 SusiECSMBusReadBlock(byte bAddr, byte bReg, byte* Result, byte* ByteCount);

        [DllImport("EAPI_1.dll")]
        public static extern unsafe UInt32 SusiECSMBusWriteBlock(byte bAddr, byte bReg, byte* Result, byte ByteCount);

        /// <summary>
        /// The level is written into pLevel through the ref argument. The Id and Bitmask values are
        /// passed to the native side unchanged.
        /// </summary>
        [DllImport("EAPI_1.dll")]
        public static extern UInt32 EApiGPIOGetLevel(UInt32 Id, UInt32 Bitmask, ref UInt32 pLevel);
    }
}
