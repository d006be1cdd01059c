/*
 * Hands a VocalRegion adorner and its view port to the SychroAdornerViewModel base without adding
 * members; VocalRegionView reads its Adorner.
 */
using Alsaren.Models.Base.ViewPorts;
using Alsaren.Models.SpecificImpl.FourDMode.Vocal;
using Alsaren.Modules.RenderModule.View.Adorners;

namespace Alsaren.Modules.FourD.View.Vocal
{
    public class VocalRegionViewModel : SychroAdornerViewModel<Models.SpecificImpl.FourDMode.Vocal.VocalRegion>
    {
        public VocalRegionViewModel(VocalRegion adorner, IViewPort viewPort) : base(adorner, viewPort)
        {
        }
    }
}
