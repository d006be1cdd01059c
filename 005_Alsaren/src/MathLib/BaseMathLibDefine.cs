/*
 * Declares plain data types and enums with IPP-style names for signal and image processing
 * options, such as window functions, rounding modes, mask sizes, ROI shapes, filter families,
 * interpolation kinds and algorithm hints. The using aliases map IPP-style numeric names to .NET
 * primitives, so Ipp32u below is System.UInt32. None of the types has methods.
 */
using System;

using Ipp8u =  System.Byte;
using Ipp8s =  System.SByte;
using Ipp16s =  System.Int16;
using Ipp16u =  System.UInt16;
using Ipp32s =  System.Int32;
using Ipp32u =  System.UInt32;
using Ipp32f =  System.Single;
using Ipp64f =  System.Double;
using Ipp64u =  System.UInt64;

namespace Alsaren.MathLib
{
    /// <summary>
    /// Struct fields lay out sequentially by default, left before right, each a 32-bit signed
    /// integer.
    /// </summary>
    public struct IppsROI
    {
        Int32 left;
        Int32 right;
    }

    public enum IppsZCType
    {
        ippZCR = 0,
        ippZCXor = 1,
        ippZCC = 2,
    }

    public enum IppWinType
    {
        ippWinBartlett = 0,
        ippWinBlackman = 1,
        ippWinHamming = 2,
        ippWinHann = 3,
        ippWinRect = 4,
    }

   public enum IppRoundMode
    {
        ippRndZero = 0,
        ippRndNear = 1,
        ippRndFinancial = 2,
    }

    internal enum IppiAxis
    {
        ippAxsHorizontal = 0,
        ippAxsVertical = 1,
        ippAxsBoth = 2,
    }

    /// <summary>
    /// Holds four unsigned 32-bit edges in left, top, right, bottom order.
    /// </summary>
    internal struct IppiBorderSize
    {
        Ipp32u borderLeft;
        Ipp32u borderTop;
        Ipp32u borderRight;
        Ipp32u borderBottom;
    }

    /// <summary>
    /// Each value packs width and height as two decimal digits, so 1x3 is 13 and 5x1 is 51.
    /// </summary>
    public enum IppiMaskSize
    {
        ippMskSize1x3 = 13,
        ippMskSize1x5 = 15,
        ippMskSize3x1 = 31,
        ippMskSize3x3 = 33,
        ippMskSize5x1 = 51,
        ippMskSize5x5 = 55,
    }

    /// <summary>
    /// ippiROIMask 0xFF0000 covers bits 16 to 23, so ANDing a value with it keeps ippiROIValid
    /// 0x10000 or ippiROISame 0x20000 and yields 0 for ippiROIFull.
    /// </summary>
    public enum IppiROIShape
    {
        ippiROIFull = 0x0000,
        ippiROIValid = 0x10000,
        ippiROISame = 0x20000,
        ippiROIMask = 0xFF0000,
    }

    public enum IppsIIRFilterType
    {
        ippButterworth = 0,
        ippChebyshev1  = 1,
    }

    public enum IppiFilterBilateralType
    {

       ippiFilterBilateralGauss = 100,
       ippiFilterBilateralGaussFast = 101
    }

    public enum IppiFraction 
    {
        /* denominator regular, numerator increased */
        ippPolyphase_1_2  = 0,  /* 1/2 */
        ippPolyphase_3_5  = 1,  /* 3/5 */
        ippPolyphase_2_3  = 2,  /* 2/3 */
        ippPolyphase_7_10 = 3,  /* 7/10 */
        ippPolyphase_3_4  = 4   /* 3/4 */
    }

    /// <summary>
    /// Values do not follow declaration order: ippHahn is 0 and ippSuper is 8.
    /// </summary>
    enum IppiInterpolationType
    {
        ippNearest   = 1,
        ippLinear    = 2,
        ippCubic     = 6,
        ippLanczos   = 16,
        ippHahn      = 0,
        ippSuper     = 8,
    }

    enum IppiResampleType
    {
        ippResampleCatmullRom = 0
    }

    public enum IppHintAlgorithm
    {
        ippAlgHintNone      = 0x0,
        ippAlgHintFast      = 0x1,    /* fast and possibly not so accurate algorithm       */
        ippAlgHintAccurate   = 0x2,    /* slow but the most accurate algorithm              */
    }

    enum IppiResizeFilterType
    {
        ippResizeFilterHann  = 0,
        ippResizeFilterLanczos = 1
    }
}
