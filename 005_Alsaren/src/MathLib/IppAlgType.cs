/*
 * Declares enumerations for algorithm choice, a boolean, channel layout, comparison operators and
 * CPU type, each member with an explicit integer value, so the numbers rather than their order
 * decide what a caller passes.
 */
namespace Alsaren.MathLib
{
    public enum IppAlgType
    {
        ippAlgAuto = 0,
        ippAlgDirect = 1,
        ippAlgFFT = 2,
        /// <summary>
        /// Covers the low byte, so the choices 0, 1 and 2 all fit inside it, e.g. 2 &amp; 255 = 2.
        /// </summary>
        ippAlgMask = 255,
    }

    public enum IppBool
    {
        ippFalse = 0,
        ippTrue = 1,
    }
    public enum IppChannels
    {
        ippC0 = 0,
        /// <summary>
        /// From ippC0 to ippC4 the value equals the channel count; the planar and alpha layouts
        /// after them continue the sequence from 5.
        /// </summary>
        ippC1 = 1,
        ippC2 = 2,
        ippC3 = 3,
        ippC4 = 4,
        ippP2 = 5,
        ippP3 = 6,
        ippP4 = 7,
        ippAC1 = 8,
        ippAC4 = 9,
        ippA0C4 = 10,
        ippAP4 = 11,
    }

    public enum IppCmpOp
    {
        ippCmpLess = 0,

        ippCmpLessEq = 1,

        ippCmpEq = 2,

        ippCmpGreaterEq = 3,

        ippCmpGreater = 4
    }

    public enum IppCpuType
    {
        ippCpuUnknown = 0,
        ippCpuPP = 1,
        ippCpuPMX = 2,
        ippCpuPPR = 3,
        ippCpuPII = 4,
        ippCpuPIII = 5,
        ippCpuP4 = 6,
        ippCpuP4HT = 7,
        ippCpuP4HT2 = 8,
        ippCpuCentrino = 9,
        ippCpuCoreSolo = 10,
        ippCpuCoreDuo = 11,
        ippCpuITP = 16,
        ippCpuITP2 = 17,
        ippCpuEM64T = 32,
        ippCpuC2D = 33,
        ippCpuC2Q = 34,
        ippCpuPenryn = 35,
        ippCpuBonnell = 36,
        ippCpuNehalem = 37,
        ippCpuNext = 38,
        ippCpuSSE = 64,
        ippCpuSSE2 = 65,
        ippCpuSSE3 = 66,
        ippCpuSSSE3 = 67,
        ippCpuSSE41 = 68,
        ippCpuSSE42 = 69,
        ippCpuAVX = 70,
        ippCpuAES = 71,
        ippCpuX8664 = 96
    }
}
