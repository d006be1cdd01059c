/*
 * Turns the ROI boundary produced by the adorner's boundary generator into a drawable geometry for
 * the view. On update it asks the generator for the boundary in the current viewport. A
 * VirtualConvexRoiBoundary becomes a VirtualSector; any other boundary is treated as a
 * ConvexRoiBoundary and becomes a Sector. The result is stored in Data and announced with a
 * property change.
 */
using System.Windows;
using Alsaren.Models.Adorners.Rois;
using Alsaren.Models.Adorners.Rois.RoiBoundaryGenerators;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Functions;
using Alsaren.Models.Base.ViewPorts;
using Alsaren.Modules.RenderModule.View.Adorners.Geometries;

namespace Alsaren.Modules.RenderModule.View.Adorners.Rois
{
    /// <summary>
    /// Shared base for convex ROI view models; T fixes which ConvexRoi subtype the adorner is.
    /// </summary>
    public abstract class ConvexRoiViewModelBase<T> : RoiViewModel<T>
        where T : ConvexRoi
    {
        protected ConvexRoiViewModelBase(T convexRoi, IViewPort viewPort)
            : base(convexRoi, viewPort)
        {
        }

        /// <summary>
        /// Runs on each update whether or not the viewport changed; the flag is not used here.
        /// </summary>
        protected override void OnUpdate(bool viewPortChanged)
        {
            // With no physical coordinate there is nothing to map, so Data keeps its previous
            // value.
            if (ViewPort.Physical == null || ViewPort.Physical is EmptyPhysicalCoordinate)
                return;

            // The generator comes from the adorner's own components, so each ROI decides how its
            // boundary is computed.
            var roiBoundaryGenerator = Adorner.Components.GetBoundaryGenerator<IRoiBoundaryGenerator>();
            // consider virtual convex mode
            var roiBoundary = roiBoundaryGenerator.Generate(ViewPort, Adorner);

            // A null boundary leaves Data and its notification untouched, so the view keeps the
            // last shape.
            if (roiBoundary != null)
            {
                // The virtual case is tested first; the other branch casts unconditionally, so any
                // boundary that is neither type throws there.
                var virtualConvexRoiBoundary = roiBoundary as VirtualConvexRoiBoundary;
                if (virtualConvexRoiBoundary != null)
                {
                    // Besides the four corners, the VirtualSector carries the two point runs the
                    // view uses as the top and bottom edges.
                    Data = new VirtualSector(roiBoundary.TopLeft, roiBoundary.TopRight, roiBoundary.BottomLeft,
                                             roiBoundary.BottomRight, virtualConvexRoiBoundary.TopLeftToTopRight,
                                             virtualConvexRoiBoundary.BottmRightToBottomLeft);
                    RaisePropertyChanged(() => Data);
                }
                else
                {
                    var convexRoiBoundary = (ConvexRoiBoundary)roiBoundary;
                    // Sector carries the arc radii, the sweep flag and the adorner's RoiType. The
                    // view uses RoiType to choose between the arc figure and the two widened
                    // lines.
                    Data = new Sector(roiBoundary.TopLeft, roiBoundary.TopRight, roiBoundary.BottomLeft,
                                      roiBoundary.BottomRight, convexRoiBoundary.TopRadius, convexRoiBoundary.BottomRadius,
                                        convexRoiBoundary.InvertDirection, Adorner.RoiType);
                    RaisePropertyChanged(() => Data);
                }
            }
        }
    }

    /// <summary>
    /// Concrete view model for a plain ConvexRoi; it adds nothing to the base.
    /// </summary>
    public class ConvexRoiViewModel : ConvexRoiViewModelBase<ConvexRoi>
    {
        public ConvexRoiViewModel(ConvexRoi convexRoi, IViewPort viewPort)
            : base(convexRoi, viewPort)
        {
        }
    }
}
