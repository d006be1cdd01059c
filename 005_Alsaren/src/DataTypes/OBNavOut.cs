/*
 * Per-frame navigation result exchanged with native code. Bools are marshalled as single bytes,
 * and two arrays sit inline: 6 AnatomyBox entries and 91 floats.
 */
using System;
using System.Runtime.InteropServices;

namespace Alsaren.DataTypes;

public struct OBNavOut
{
    public IntPtr InputImageDataPtr; //输入指针
    public int InputWidth;
    public int InputHeight;
    [MarshalAs(UnmanagedType.I1)]
    public bool VerticalFlip;
    [MarshalAs(UnmanagedType.I1)]
    public bool HorizontalFlip;
    public int StandPlaneId;
    /// <summary>
    /// Marshalled inline as exactly 6 entries, with BoxesNum kept alongside as a separate count.
    /// </summary>
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6, ArraySubType = UnmanagedType.Struct)]
    public AnatomyBox[] AnatomyBoxes;
    public int BoxesNum;
    public float FrameScore;
    [MarshalAs(UnmanagedType.I1)]
    public bool IsStandardPlane;
    [MarshalAs(UnmanagedType.I1)]
    public bool ShouldMeasure;
    public ObNavOutputStatus Status;
    public double FrameTime;
    /// <summary>
    /// Marshalled inline as 91 four-byte floats (R4).
    /// </summary>
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 91, ArraySubType = UnmanagedType.R4)]
    public float[] MeasureInfo;
}
