/*
 * Base for cine visitors: a start time, an end time and a frame rate.
 */
namespace Alsaren.Models.Base.Visuals
{
    public interface ICineVisitorBase
    {
        double EndTime { get; }
        double FrameRate { get; }
        double StartTime { get; }
    }
}
