namespace Alsaren.MathLib
{
    // The IPP definitions the math library uses beside those of BaseMathLibDefine.cs, with the
    // members its callers use. The structs are laid out as the native calls take them: sizes,
    // rectangles and points are pairs or quadruples of ints.

    /// <summary>
    /// Result of a native IPP call: 0 is success, negative values are errors.
    /// </summary>
    public enum IppStatus
    {
        ippStsErr = -1,
        ippStsNoErr = 0,
    }

    /// <summary>
    /// Element type of a buffer, given to the buffer-size queries.
    /// </summary>
    public enum IppDataType
    {
        ipp8u,
        ipp16u,
        ipp16s,
        ipp32f,
        ipp64fc,
    }

    /// <summary>
    /// How pixels outside the image are taken by a filter.
    /// </summary>
    public enum IppiBorderType
    {
        ippBorderConst,
        ippBorderRepl,
        ippBorderInMem,
    }

    /// <summary>
    /// Algorithm and shape flags of the convolutions, combined as bits (see IppAlgType).
    /// </summary>
    public enum IppEnum
    {
    }

    public struct IppiSize
    {
        public int width;
        public int height;

        public IppiSize(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }

    public struct IppiRect
    {
        public int x;
        public int y;
        public int width;
        public int height;

        public IppiRect(int x, int y, int width, int height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }
    }

    public struct IppiPoint
    {
        public int x;
        public int y;

        public IppiPoint(int x, int y)
        {
            this.x = x;
            this.y = y;
        }
    }

    /// <summary>
    /// How ippiAlphaComp combines the two images.
    /// </summary>
    public enum IppiAlphaType
    {
        ippAlphaOver,
    }

    // Native specification and state blocks: the library fills them, the managed code only holds
    // pointers to them.
    public struct IppiFilterBorderSpec { }
    public struct IppiResizeSpec_32f { }
    public struct IppiDFTSpec_C_32fc { }
    public struct IppiDFTSpec_R_32f { }
    public struct IppsFFTSpec_C_32fc { }
    public struct IppsFFTSpec_C_64fc { }
    public struct IppsFFTSpec_R_32f { }
    public struct IppsFFTSpec_R_64f { }
    public struct IppsFIRSpec_64fc { }
    public struct IppsFIRState_64fc { }
    public struct IppsIIRState_64f { }
}
