namespace Alsaren.DataTypes;

/// <summary>
/// Corners are the top-left point (X1, Y1) and the bottom-right point (X2, Y2).
/// </summary>
public struct AnatomyBox
{
    public float X1; //左上点x
    public float Y1; //左上点y
    public float X2; //右下点x
    public float Y2; //右下点y
    public float Score; //检测框得分，用于评估检测框的可信度
    public int BoxId; //检测框编号
}
