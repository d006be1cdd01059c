using System;
namespace Alsaren.Services.StorageVolumeService.Mccs
{
    /// <summary>
    /// MCCS VCP feature codes sent over DDC/CI, plus values passed to the Windows display-settings
    /// APIs.
    /// </summary>
    class Const
    {
        //
        // VCP Codes
        //
        public const UInt32 DdcciMccsVersion =                              0xDF;
        public const UInt32 DdcciMccsBrightness =                           0x10;
        public const UInt32 DdcciMccsContrast =                             0x12;
        public const UInt32 DdcciSoftwareVersion =                          0xC9;
        public const UInt32 DdcciAutoAdjust =                               0x1E;
        public const UInt32 DdcciMccsRedVideoGain =                         0x16;
        public const UInt32 DdcciMccsGreenVideoGain =                       0x18;
        public const UInt32 DdcciMccsBlueVideoGain =                        0x1A;
        public const UInt32 DdcciMccsGamma =                                0x72; 

        public const int StatusSuccess = 0x00000000;//Operation was completed successfully

        /// <summary>
        /// Passed to EnumDisplaySettings instead of a mode number. They are negative, so they never
        /// clash with real mode indexes, which count up from zero.
        /// </summary>
        public const int EnumCurrentSettings = -1;		//The current, active display mode. 
        public const int EnumRegistrySettings = -2;		//The default display mode stored in the registry

        public const uint EddGetDeviceInterfaceName = 0x00000001; //Retrieves the device interface name for GUID_CLASS_MONITOR.The device interface name is provided in the DeviceID member of the DISPLAY_DEVICE structure returned in lpDisplayDevice. If this value is not specified, the interface name is not returned.
    }
}
