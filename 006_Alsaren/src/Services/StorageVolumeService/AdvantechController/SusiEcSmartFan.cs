/*
 * Mirrors a native fan configuration as sequential structs and declares the get and set calls in
 * EAPI_1.dll. Both calls pass the struct by reference, so the native side reads or fills it in
 * place.
 */
using System.Runtime.InteropServices;

namespace Alsaren.Services.StorageVolumeService.AdvantechController
{
    public static class SusiEcSmartFan
    {
        /// <summary>
        /// Sequential layout marshals the nine uint fields in declared order, 36 bytes in all.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct Susiautofanconfig
        {
            public uint DwZone;
            public uint DwOpMode;
            public uint DwLowStopTemp;
            public uint DwLowTemp;
            public uint DwHighTemp;
            public uint DwLowPwm;
            public uint DwHighPwm;
            public uint DwLowRpm;
            public uint DwHighRpm;
        }

        /// <summary>
        /// Embeds Susiautofanconfig inline rather than by pointer, giving 3 × 4 + 36 = 48 bytes,
        /// the value Marshal.SizeOf reports for this struct.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct Susifanconfig
        {
            public uint DwSize;
            public uint DwMode;
            public uint DwPwm;
            public Susiautofanconfig SafConfig;
        }

        /// <summary>
        /// Fan mode values 0 to 3 for the mode fields of the config structs.
        /// </summary>
        public const uint FanOff = 0x00;
        public const uint FanFullSpeed = 0x01;
        public const uint FanManualControl = 0x02;
        public const uint FanAuto = 0x03;

        public const uint PwmMode = 0x00000000;
        public const uint RpmMode = 0x00000001;
        public const uint EcTscMax = 0x00000004;

        [DllImport("EAPI_1.dll")]
        public static extern uint EApiSusiFanSetConfigStruct(uint dwUnit, ref Susifanconfig pConfig);

        [DllImport("EAPI_1.dll")]
        public static extern uint EApiSusiFanGetConfigStruct(uint dwUnit, ref Susifanconfig pConfig);

    }
}
