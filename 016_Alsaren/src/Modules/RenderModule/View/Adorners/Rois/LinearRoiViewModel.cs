/*
 * Turns the linear ROI boundary from the adorner's boundary generator into a Rectangle for the
 * view. Unlike the convex view model, a missing boundary sets Data to Rectangle.Empty, and the
 * change is raised in every case, so the view always clears or redraws.
 */
using System.Windows;
using Alsaren.Models.Adorners.Rois;
using Alsaren.Models.Adorners.Rois.RoiBoundaryGenerators;
using Alsaren.Models.Base.Functions;
using Alsaren.Models.Base.ViewPorts;
using Alsaren.Modules.RenderModule.View.Adorners.Geometries;
namespace Alsaren.Modules.RenderModule.View.Adorners.Rois
{
    public abstract class LinearRoiViewModelBase<T> : RoiViewModel<T>
        where T : LinearRoi
    {
        protected LinearRoiViewModelBase(T roi, IViewPort viewPort)
            : base(roi, viewPort)
        {
        }

        protected override void OnUpdate(bool viewPortChanged)
        {
            // The adorner is cast to Roi to reach its components and, below, its RoiType.
            var roiBoundaryGenerator = ((Roi)Adorner).Components.GetBoundaryGenerator<IRoiBoundaryGenerator>();
            // An `as`-free cast: null stays null and reaches the check below, while a non-null
            // boundary of another type throws.
            var roiBoundary = (LinearRoiBoundary)roiBoundaryGenerator.Generate(ViewPort, Adorner);
            if (roiBoundary != null)
            {
                // RoiType is passed along so the view can choose between the filled rectangle and
                // the two widened edges.
                Data = new Geometries.Rectangle(roiBoundary.TopLeft, roiBoundary.TopRight, roiBoundary.BottomLeft,
                                 roiBoundary.BottomRight, ((Roi)Adorner).RoiType);
            }
            else
            {
                // Empty makes LinearRoiView clear its intersect operands.
                Data = Geometries.Rectangle.Empty;
            }
            RaisePropertyChanged(() => Data);
        }
    }

    /// <summary>
    /// Concrete view model for a plain LinearRoi; it adds nothing to the base.
    /// </summary>
    public class LinearRoiViewModel : LinearRoiViewModelBase<LinearRoi>
    {
        public LinearRoiViewModel(LinearRoi linearRoi, IViewPort viewPort)
            : base(linearRoi, viewPort)
        {
        }
    }
}
