/*
 * Area indicators: one global area, three lettered areas and a 3D area.
 */
namespace Alsaren.vCloud.Common.Vid2.Visuals
{
    /// <summary>
    /// 对应VID2.2设计中的Indicator.
    /// </summary>
    public enum AlsarenAreaIndicator
    {
        Global,
        A,
        B,
        C,
        ThreeD
    }
}
