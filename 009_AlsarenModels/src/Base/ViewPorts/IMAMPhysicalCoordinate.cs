/*
 * Time-motion physical coordinate that also exposes a depth start and a depth end.
 */
namespace Alsaren.Models.Base.ViewPorts
{
    public interface IMAMPhysicalCoordinate : ITimeMotionPhysicalCoordiante
    {      
        double DepthStart { get; }
        double DepthEnd { get; }
    }
}
