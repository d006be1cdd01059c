/*
 * Numeric codes for sample formats, where zero marks an uninitialized sample type and the defined
 * formats run from 1000 to 1013, with 1003 left unassigned.
 */
namespace Alsaren.DataManager.Infrastructure {
    public enum SampleTypeEnum
    {
        SampleTypeUnInitialized = 0,
        Tissue_8 = 1000,
        Tissue_16 = 1001,
        Complex_nX32 = 1002,
        Doppler_8 = 1004,
        Trace_12 = 1005,
        Doppler_16 = 1006,
        Complex_nX64 = 1007,
        RxRy_8_8 = 1008,
        FreqBw_8_8 = 1009,
        FreqPower_8_8 = 1010,
        PowerPower_8_8 = 1011,
        DopplerAudio_64 = 1012,
        ReImPwr_8_8_8 = 1013,
    }
}
