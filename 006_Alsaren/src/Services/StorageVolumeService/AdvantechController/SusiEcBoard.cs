using System;
using System.Runtime.InteropServices;

namespace Alsaren.Services.StorageVolumeService.AdvantechController
{
    /// <summary>
    /// Constants and entry points of the embedded controller library. Every call returns a status
    /// code, and only EapiStatusSuccess, which is zero, means the call worked.
    /// </summary>
    static class SusiEcBoard
    {
        public const uint EapiIdBoardManufacturerStr = 0x00000000;
        public const uint EapiIdBoardNameStr = 0x00000001;
        public const uint EapiIdBoardRevisionStr = 0x00000002;
        public const uint EapiIdBoardSerialStr = 0x00000003;
        public const uint EapiIdBoardBiosRevisionStr = 0x00000004;
        public const uint EapiIdBoardHwRevisionStr = 0x00000005;
        public const uint EapiIdBoardPlatformTypeStr = 0x00000006;

        /// <summary>
        /// Value IDs overlap the string IDs above, so the same number selects a different item
        /// depending on whether it goes to EApiBoardGetValue or EApiBoardGetStringA.
        /// </summary>
        public const uint EapiIdGetEapiSpecVersion = 0x00000000;
        public const uint EapiIdBoardBootCounterVal = 0x00000001;
        public const uint EapiIdBoardRunningTimeMeterVal = 0x00000002;
        /// <summary>
        /// One ID serves both the PnP ID and the platform revision, so a lookup from code back to
        /// name is ambiguous here.
        /// </summary>
        public const uint EapiIdBoardPnpidVal = 0x00000003;  //EAPI_ID_BOARD_PNPID_VAL and EAPI_ID_PLATFORM_REV_VAL
        public const uint EapiIdBoardPlatformRevVal = 0x00000004;
        public const uint EapiIdBoardDriverVersionVal = 0x00010000;
        public const uint EapiIdBoardLibVersionVal = 0x00010001;
        public const uint EapiIdBoardFirmwareVersionVal = 0x00010002;

        public const uint EapiIdHwmonGapTemp = 0x00000001; // gap of temperature group to other group
        public const uint EapiIdHwmonCpuTemp = 0x00020000; // id of cpu temperature
        public const uint EapiIdHwmonChipsetTemp = 0x00020001;// id of chipset temperature
        public const uint EapiIdHwmonSystemTemp = 0x00020002; // id of system temperature
        public const uint EapiIdHwmonCpuTemp1 = 0x00020010; // id of cpu temperature 1
        public const uint EapiIdHwmonChipsetTemp1 = 0x00020011; // id of chipset temperature 1
        public const uint EapiIdHwmonSystemTemp1 = 0x00020012; // id of sytem temperature 1
        public const uint EapiIdHwmonCpuTemp2 = 0x00020020; // id of cpu temperature 2
        public const uint EapiIdHwmonChipsetTemp2 = 0x00020021; // id of chipset temperature 2
        public const uint EapiIdHwmonSystemTemp2 = 0x00020022; // id of system temperature 2
        public const uint EapiIdHwmonCpuTemp3 = 0x00020030; // id of cpu temperature 3
        public const uint EapiIdHwmonChipsetTemp3 = 0x00020031; // id of chipset temperature 3
        public const uint EapiIdHwmonSystemTemp3 = 0x00020032; // id of system temperature 3


        /// <summary>
        /// Voltage IDs step by this gap of four, for example 0x00021004, 0x00021008, 0x0002100C,
        /// whereas the temperature, fan and other groups step by one.
        /// </summary>
        public const uint EapiIdHwmonVoltageGap = 0x00000004; // gap of voltage group to other group
        public const uint EapiIdHwmonVoltageVcore = 0x00021004;  // id of vcore voltage
        public const uint EapiIdHwmonVoltage2V5 = 0x00021008;  // id of 2V5 voltage
        public const uint EapiIdHwmonVoltage3V3 = 0x0002100C;  // id of 3V3 voltage
        public const uint EapiIdHwmonVoltageVbat = 0x00021010;  // id of Vbat voltage
        public const uint EapiIdHwmonVoltage5V = 0x00021014;  // id of 5V voltage
        public const uint EapiIdHwmonVoltage5Vsb = 0x00021018; // id of 5V sb voltage
        public const uint EapiIdHwmonVoltage12V = 0x0002101C;  // id of 12V voltage
        public const uint EapiIdHwmonVoltageDc = 0x00021020;   // id of dc voltage
        public const uint EapiIdHwmonVoltageDcstby = 0x00021024;// id of dc standby voltage
        public const uint EapiIdHwmonVoltageBat = 0x00021028; // id of battery voltage
        public const uint EapiIdHwmonVoltage33Vs5 = 0x0002102C; // id of 3Vs5 voltage
        public const uint EapiIdHwmonVoltageVcoreb = 0x00021030; // id of vcore b voltage

        public const uint EapiIdHwmonGapFan = 0x00000001;  // gap of fan group to other group
        public const uint EapiIdHwmonFanCpu = 0x00022000; // id of cpu fan
        public const uint EapiIdHwmonFanSystem = 0x00022001; // id of system fan
        public const uint EapiIdHwmonFanThird = 0x00022002; // id of third fan

        public const uint EapiIdHwmonOtherGap = 0x00000001; // gap of other group
        public const uint EapiIdHwmonCurrent = 0x00023000; // id of Current


        /// <summary>
        /// Failure codes count down from 0xFFFFFFFF, so every failure reads as a very large
        /// unsigned value. Compare against these named constants rather than testing the sign.
        /// </summary>
        public const uint EapiStatusNotInitialized = 0xFFFFFFFF;
        public const uint EapiStatusInitialized = 0xFFFFFFFE;
        public const uint EapiStatusAllocError = 0xFFFFFFFD;
        public const uint EapiStatusDriverTimeout = 0xFFFFFFFC;
        public const uint EapiStatusInvalidParameter = 0xFFFFFEFF;
        public const uint EapiStatusInvalidBlockAlignment = 0xFFFFFEFE;
        public const uint EapiStatusInvalidBlockLength = 0xFFFFFEFD;
        public const uint EapiStatusInvalidDirection = 0xFFFFFEFC;
        public const uint EapiStatusInvalidBitmask = 0xFFFFFEFB;
        public const uint EapiStatusRunning = 0xFFFFFEFA;
        public const uint EapiStatusUnsupported = 0xFFFFFCFF;
        public const uint EapiStatusNotFound = 0xFFFFFBFF;
        public const uint EapiStatusTimeout = 0xFFFFFBFE;
        public const uint EapiStatusBusyCollision = 0xFFFFFBFD;
        public const uint EapiStatusReadError = 0xFFFFFAFF;
        public const uint EapiStatusWriteError = 0xFFFFFAFE;
        public const uint EapiStatusMoreData = 0xFFFFF9FF;
        public const uint EapiStatusError = 0xFFFFF0FF;
        public const uint EapiStatusSuccess = 0x00000000;
        public const uint EapiStatusSwTimeout = 0xFFFFF1FF;
        public const uint EapiStatusHwTimeout = 0xFFFFF1FE;

        /// <summary>
        /// These codes have only the high bit set and sit apart from the 0xFFFFxxxx range, so a
        /// range check on the codes above will not catch them.
        /// </summary>
        public const uint EapiStatusInitialComError = 0x80000000;
        public const uint EapiStatusSetGeneralSecurityLevelError = 0x80000001;
        public const uint EapiStatusObtainInitialLocatorToWmiError = 0x80000002;
        public const uint EapiStatusIwbemLocatorConnectServerToWmiError = 0x80000003;
        public const uint EapiStatusSetSecurityLevelOnTheProxyError = 0x80000004;


        [DllImport("EAPI_1.dll", SetLastError = true)]
        public static extern uint EApiLibInitialize();

        [DllImport("EAPI_1.dll", SetLastError = true)]
        public static extern uint EApiLibUnInitialize();

        [DllImport("EAPI_1.dll", SetLastError = true)]
        public static extern uint EApiBoardGetValue(uint id, ref uint pValue);
        /// <summary>
        /// pBufLen carries the buffer size in and the length back out. The caller must pin the
        /// buffer and pass its real size.
        /// </summary>
        [DllImport("EAPI_1.dll", SetLastError = true)]
        public unsafe static extern uint EApiBoardGetStringA(uint id, Byte* pBuffer, uint* pBufLen);


    }
}
