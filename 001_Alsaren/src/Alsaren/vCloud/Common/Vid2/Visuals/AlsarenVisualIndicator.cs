/*
 * Four lettered visual ids, A through D, valued 0 through 3.
 */
namespace Alsaren.vCloud.Common.Vid2.Visuals
{
    /// <summary>
    /// 对应VID2.2设计中的ID.
    /// </summary>
    public enum AlsarenVisualIndicator
    {
        A,
        B,
        C,
        D
    }
}
