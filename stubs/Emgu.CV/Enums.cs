// Stand-in for Emgu CV's enumerations (Emgu.CV.CvEnum) that the carotid display names.
namespace Emgu.CV.CvEnum
{
    /// <summary>
    /// Emgu's ThresholdType also has the Otsu and Triangle flags; this stub has neither.
    /// </summary>
    public enum DepthType { Default = -1, Cv8U = 0, Cv8S = 1, Cv16U = 2, Cv16S = 3, Cv32S = 4, Cv32F = 5, Cv64F = 6 }

    public enum ThresholdType { Binary = 0, BinaryInv = 1, Trunc = 2, ToZero = 3, ToZeroInv = 4 }

    public enum ImreadModes { Unchanged = -1, Grayscale = 0, Color = 1 }

    public enum BorderType { Constant = 0, Replicate = 1, Reflect = 2, Wrap = 3, Reflect101 = 4, Default = 4 }

    public enum Inter { Nearest = 0, Linear = 1 }

    public enum RotateFlags { Rotate90Clockwise = 0, Rotate180 = 1, Rotate90CounterClockwise = 2 }

    public enum FlipType { Vertical = 0, Horizontal = 1, Both = -1 }

    public enum RetrType { External = 0, List = 1, Ccomp = 2, Tree = 3 }

    public enum ChainApproxMethod { ChainCode = 0, ChainApproxNone = 1, ChainApproxSimple = 2 }
}
