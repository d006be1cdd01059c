/*
 * A 3D tissue viewport in millimetres on both axes. It registers one fresh
 * LorvizoTissue3DPhysicalCoordinate at construction and has no mode handler to swap it later.
 */
using Alsaren.Infrastructure.Enums;
using Alsaren.Models.Base.ViewPorts;
using vCloud.Windows.Displayers.AlsarenDisplayer.Models.PhysicalCoordinates;
using vCloud.Windows.Displayers.AlsarenDisplayer.Models.VisualAreas;

namespace vCloud.Windows.Displayers.AlsarenDisplayer.Models.ViewPorts
{
    public class LorvizoTissue3DViewPort : ViewPort<LorvizoTissue3DArea, LorvizoTissue3DPhysicalCoordinate>
    {
        public LorvizoTissue3DViewPort(LorvizoTissue3DArea visualArea)
            : base(visualArea, Unit.mm, Unit.mm)
        {
            this.RegisterPhysicalCoordinate(new LorvizoTissue3DPhysicalCoordinate(), true);
        }
    }
}
