/*
 * Record filters numbered 0 to 4; RealTime is 0 and the default, All is last at 4.
 */
namespace Alsaren.vCloud.Protocol.Infrastructures
{
    public enum RecordFilterType
    {
        RealTime,
        Available,
        ToDo,
        Finished,
        All
    }
}
