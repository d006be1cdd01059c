/*
 * View port for a tissue 3D area that uses centimetres for both units and registers a
 * Tissue3DPhysicalCoordinate when it is constructed.
 */
using Alsaren.Models.Base.ViewPorts;

namespace Alsaren.Models.FourDMode
{
    public class Tissue3DViewPort : ViewPort<Tissue3DArea, Tissue3DPhysicalCoordinate>
    {
        public Tissue3DViewPort(Tissue3DArea visualArea)
            : base(visualArea, Infrastructure.Enums.Unit.cm, Infrastructure.Enums.Unit.cm)
        {
            RegisterPhysicalCoordinate(new Tissue3DPhysicalCoordinate(), true);
        }
    }
}
