namespace Alsaren.DataTypes;

/// <summary>
/// classID uses the VFetusMeasureType numbers, not ClassType; only the block for that class holds
/// results.
/// </summary>
public struct OBOutParameters
{
    public int classID; //与FemusMeasureType（Other = 0, AC = 1, FL = 2, HL = 3, HC = 4, BPD = 5, OFD = 6, LVW = 7, PFC = 8, TCD = 9, NT = 10,NF=11,CRL=12）对应
    public OB_HC_BPD_OFD_OutParameters sHCBPDOutParam;
    public OB_FL_OutParameters sFLOutParam;
    public OB_AC_OutParameters sACOutParam;
    public OB_LVW_OutParameters sLVWOutParam;
    public OB_PFC_TCD_OutParameters sPFCOutParam;
    public OB_NT_OutParameters sNTOutParam;
    public OB_CRL_OutParameters sCRLOutParam;
}

/// <summary>
/// The head ellipse is given by its radii and an angle in degrees, and the pixel line endpoints are
/// given separately.
/// </summary>
public struct OB_HC_BPD_OFD_OutParameters
{
    //HC
    public float fHCEllipseCenterX; //椭圆中心点坐标X
    public float fHCEllipseCenterY; //椭圆中心点坐标Y
    public float fHCEllipseMinorAxis; //椭圆短轴半径长度
    public float fHCEllipseMajorAxis; //椭圆长轴半径长度
    public float fHCAngle; //椭圆旋转角度，角度制

    public int nHCMajorAxisStartX; //测量时画线的长轴起点坐标X
    public int nHCMajorAxisStartY; //测量时画线的长轴起点坐标y
    public int nHCMajorAxisEndX; //测量时画线的长轴终点坐标x
    public int nHCMajorAxisEndY; //测量时画线的长轴终点坐标y

    public int nHCMinorAxisStartX; //测量时画线的短轴起点坐标X
    public int nHCMinorAxisStartY; //测量时画线的短轴起点坐标y
    public int nHCMinorAxisEndX; //测量时画线的短轴终点坐标x
    public int nHCMinorAxisEndY; //测量时画线的短轴终点坐标y

    //BPD
    public int nBPDLineStartX; //测量时双顶径的起点横坐标x
    public int nBPDLineStartY; //测量时双顶径的起点纵坐标y
    public int nBPDLineEndX; //测量时双顶径的终点横坐标x
    public int nBPDLineEndY; //测量时双顶径的终点纵坐标y

    //OFD
    public int nOFDLineStartX; //测量时头臀长的起点横坐标x
    public int nOFDLineStartY; //测量时头臀长的起点横坐标y
    public int nOFDLineEndX; //测量时头臀长的终点横坐标x
    public int nOFDLineEndY; //测量时头臀长的终点纵坐标y
}

public struct OB_FL_OutParameters
{
    public int nFLLineStartX; //测量时线段的起点横坐标x
    public int nFLLineStartY; //测量时线段的起点纵坐标y
    public int nFLLineEndX; //测量时线段的终点横坐标x
    public int nFLLineEndY; //测量时线段的终点纵坐标y
}

/// <summary>
/// Same layout as the head ellipse block, used for the abdomen.
/// </summary>
public struct OB_AC_OutParameters
{
    public float fACEllipseCenterX; //椭圆中心点坐标X
    public float fACEllipseCenterY; //椭圆中心点坐标Y
    public float fACEllipseMinorAxis; //椭圆短轴半径长度
    public float fACEllipseMajorAxis; //椭圆长轴半径长度
    public float fACAngle; //椭圆旋转角度，角度制

    public int nACMajorAxisStartX; //测量时画线的长轴起点坐标X
    public int nACMajorAxisStartY; //测量时画线的长轴起点坐标y
    public int nACMajorAxisEndX; //测量时画线的长轴终点坐标x
    public int nACMajorAxisEndY; //测量时画线的长轴终点坐标y

    public int nACMinorAxisStartX; //测量时画线的短轴起点坐标X
    public int nACMinorAxisStartY; //测量时画线的短轴起点坐标y
    public int nACMinorAxisEndX; //测量时画线的短轴终点坐标x
    public int nACMinorAxisEndY; //测量时画线的短轴终点坐标y
}

public struct OB_LVW_OutParameters
{
    public int nLVWLineStartX; //测量时线段的起点横坐标x
    public int nLVWLineStartY; //测量时线段的起点纵坐标y
    public int nLVWLineEndX; //测量时线段的终点横坐标x
    public int nLVWLineEndY; //测量时线段的终点纵坐标y
}

/// <summary>
/// Two line measurements share this block.
/// </summary>
public struct OB_PFC_TCD_OutParameters
{
    //PFC
    public int nPFCLineStartX; //测量时线段的起点横坐标x
    public int nPFCLineStartY; //测量时线段的起点纵坐标y
    public int nPFCLineEndX; //测量时线段的终点横坐标x        
    public int nPFCLineEndY; //测量时线段的终点纵坐标x

    //TCD
    public int nTCDLineStartX; //测量时线段的起点横坐标x
    public int nTCDLineStartY; //测量时线段的起点纵坐标y
    public int nTCDLineEndX; //测量时线段的终点横坐标x        
    public int nTCDLineEndY; //测量时线段的终点纵坐标y
}

/// <summary>
/// The endpoints are pixel coordinates.
/// </summary>
public struct OB_NT_OutParameters
{
    public int nNTLineStartX; //测量时线段的起点横坐标x
    public int nNTLineStartY; //测量时线段的起点纵坐标y
    public int nNTLineEndX; //测量时线段的终点横坐标x
    public int nNTLineEndY; //测量时线段的终点纵坐标x
}

public struct OB_CRL_OutParameters
{
    public int nCRLLineStartX; //测量时线段的起点横坐标x
    public int nCRLLineStartY; //测量时线段的起点纵坐标y
    public int nCRLLineEndX; //测量时线段的终点横坐标x
    public int nCRLLineEndY; //测量时线段的终点纵坐标y
}

/// <summary>
/// NotInferred means no inference ran on the frame.
/// </summary>
public enum ObNavOutputStatus
{
    NotInferred,
    IsBackGround,
    IsNotBackGround
}
