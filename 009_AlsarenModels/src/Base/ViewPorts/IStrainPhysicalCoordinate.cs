/*
 * Time-motion physical coordinate that adds a start time.
 */
namespace Alsaren.Models.Base.ViewPorts
{
    public interface IStrainPhysicalCoordinate : ITimeMotionPhysicalCoordiante
    {
        double StartTime { get; }
    }
}
