/*
 * Feeds the Doppler annotation view. Each update asks the model for a mark placed against the
 * time-motion view port. It then wraps the mark's position and invert flag, together with the
 * model's angle correction, into a DopplerAnnotationPoint geometry.
 */
namespace Alsaren.Modules.RenderModule.View.Adorners.ScaleBars
{
    using System.Linq.Expressions;
    using Alsaren.Models.Base.Functions;
    using Alsaren.Models.Base.ViewPorts;
    using Alsaren.Models.Adorners.ScaleBars;
    using Alsaren.Modules.RenderModule.View.Adorners.Geometries;

    public class DopplerAnnotationMarkViewModel : SychroAdornerViewModel<DopplerAnnotationMark>
    {
        public IAdornerGeometry Geometry { get; private set; }

        public DopplerAnnotationMarkViewModel(DopplerAnnotationMark annotationMark, IViewPort viewPort)
            : base(annotationMark, viewPort)
        {
        }

        protected override void OnUpdate(bool viewPortChanged)
        {
            // The cast requires a TimeMotionViewPort. The angle correction is read from the
            // adorner itself rather than from the generated mark.
            var mark = Adorner.GenerateViewPortSensitiveMark((TimeMotionViewPort)ViewPort);
            Geometry = new DopplerAnnotationPoint(mark.Position, mark.Invert, Adorner.AngleCorrection);
            RaisePropertyChanged(() => Geometry);
        }
    }
}
