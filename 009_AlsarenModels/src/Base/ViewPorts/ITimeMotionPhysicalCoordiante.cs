/*
 * Physical coordinate for time-motion displays, with a sweep speed and Max and Min values.
 */
namespace Alsaren.Models.Base.ViewPorts
{
    public interface ITimeMotionPhysicalCoordiante : IPhysicalCoordinate
    {
        double SweepSpeed { get; }
        double Max { get; }
        double Min { get; }
    }
}
