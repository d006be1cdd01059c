/*
 * Physical coordinate for tissue images that adds depth start and end, width and beam position.
 */
namespace Alsaren.Models.Base.ViewPorts
{
    public interface ITissuePhysicalCoordinate : IPhysicalCoordinate
    {
        double DepthEnd { get; }
        double DepthStart { get; }
        double Width { get; }
        double BeamPosition { get; }
    }
}
