/*
 * Viewport for a Tissue3DArea using centimetres on both axes. It registers a
 * Tissue3DPhysicalCoordinate, which turns the area's pixel bounds into a centred centimetre
 * region.
 */
using Alsaren.Enums;
using Alsaren.Infrastructure.Enums;
using Alsaren.Models.Base.VisualAreas;
using Alsaren.Models.Base.ViewPorts;

namespace Alsaren.Models.FourDMode
{
    public class Tissue3DViewPort : ViewPort<Tissue3DArea, Tissue3DPhysicalCoordinate>
    {
        public Tissue3DViewPort(Tissue3DArea visualArea)
            : base(visualArea, Unit.cm, Unit.cm)
        {
            //pixel to cm
            this.RegisterPhysicalCoordinate(new Tissue3DPhysicalCoordinate(), true);
        }
    }
}
