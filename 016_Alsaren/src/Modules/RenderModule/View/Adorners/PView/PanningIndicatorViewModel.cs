/*
 * Maps each PanningIndicator vertex through ViewPort.Normalization.ConvertBack into the
 * coordinates that PanningIndicatorView multiplies by its parent's size.
 */
using System.Windows;
using Alsaren.Models.AdditionalFeatures.PView;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Functions;
using Alsaren.Models.Base.ViewPorts;

namespace Alsaren.Modules.RenderModule.View.Adorners.PView
{
    public class PanningIndicatorViewModel:SychroAdornerViewModel<PanningIndicator>
    {
        public Point[] VertexPoints { get; private set; }

        public PanningIndicatorViewModel(PanningIndicator adorner, IViewPort viewPort)
            : base(adorner, viewPort)
        {

        }

        #region Overrides of AdornerViewModelBase

        protected override void OnUpdate(bool viewPortChanged)
        {
            // A new array is filled completely before the change is raised, so listeners never see
            // a partial array.
            VertexPoints = new Point[Adorner.VertexPoints.Length];
            for (int i = 0; i < VertexPoints.Length; i++)
			{
			    VertexPoints[i] = ViewPort.Normalization.ConvertBack(Adorner.VertexPoints[i]);
			}

            RaisePropertyChanged(() => VertexPoints);
        }

        #endregion
    }
}
