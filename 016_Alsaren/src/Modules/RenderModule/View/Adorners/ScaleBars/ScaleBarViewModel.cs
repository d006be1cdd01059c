/*
 * Supplies the scale bar view with its geometry. Every update, whatever the viewport flag,
 * recomputes the geometry through ScaleBarHelper from the ScaleBar adorner and the current
 * viewport, stores it, and raises the change so the bound view rebuilds.
 */
using System.Linq.Expressions;
using Alsaren.Models.Adorners.ScaleBars;
using Alsaren.Models.Base.Functions;
using Alsaren.Models.Base.ViewPorts;

namespace Alsaren.Modules.RenderModule.View.Adorners.ScaleBars
{
    public class ScaleBarViewModel : SychroAdornerViewModel<ScaleBar>
    {
        public ScaleBarViewModel(ScaleBar scaleBar, IViewPort viewPort)
            : base(scaleBar, viewPort)
        {
        }

        /// <summary>
        /// Set only by OnUpdate; the view reads it through binding.
        /// </summary>
        public IAdornerGeometry Geometry { get; private set; }

        protected override void OnUpdate(bool viewPortChanged)
        {
            Geometry = CalculateGeometry(ViewPort);
            RaisePropertyChanged(() => Geometry);
        }

        /// <summary>
        /// Delegates entirely to ScaleBarHelper with the adorner and the given viewport.
        /// </summary>
        private IAdornerGeometry CalculateGeometry(IViewPort viewPort)
        {
            return ScaleBarHelper.CalculateScaleBarGeometry(Adorner, viewPort);
        }
    }
}
