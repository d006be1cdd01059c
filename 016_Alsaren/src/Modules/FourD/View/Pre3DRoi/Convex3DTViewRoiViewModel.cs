/*
 * Computes the on-screen size of a convex 3D ROI from a VirtualSector, a shape with four corners
 * plus top and bottom point lists. OnUpdate asks the adorner's IRoiBoundaryGenerator for a
 * boundary whenever the viewport has a non-empty physical coordinate. A VirtualConvexRoiBoundary
 * result is stored in Data, and OnRenderRoiDataUpdated then runs. That method skips missing or
 * degenerate corners, derives the outer rectangle's width and height plus the depths of the top
 * and bottom curves, and passes them to UpdateRenderRoi.
 */
namespace Alsaren.Modules.FourD.View.Pre3DRoi {
    using System;
    using System.Windows;
    using Alsaren.Models.Adorners.Rois.RoiBoundaryGenerators;
    using Alsaren.Models.Base.Functions;
    using Alsaren.Models.Base.ViewPorts;
    using Alsaren.Models.FourDMode;
    using Alsaren.Modules.RenderModule.View.Adorners.Geometries;


    public class Convex3DTViewRoiViewModel : Convex3DRoiViewModel
    {
        public Convex3DTViewRoiViewModel(Convex3DRoi roi, IViewPort viewPort) : base(roi, viewPort) {}

        protected override void OnRenderRoiDataUpdated(object sender, EventArgs e)
        {
            if (Data == null)
            {
                return;
            }

            var vs = (VirtualSector)Data;

            // A NaN X marks an uncomputed boundary. Equal corners mean zero width or zero height.
            if (double.IsNaN(vs.TopLeft.X) || vs.TopLeft == vs.TopRight || vs.TopLeft == vs.BottomLeft)
            {
                return;
            }

            // The outer width is taken from the bottom edge only.
            OuterRectWidth = Math.Abs(vs.BottomLeft.X - vs.BottomRight.X);

            // t2B is the midpoint of the top chord and b2T the midpoint of the bottom chord.
            var t2B = new Point((vs.TopLeft.X + vs.TopRight.X) / 2, (vs.TopLeft.Y + vs.TopRight.Y) / 2);
            var b2T = new Point((vs.BottomLeft.X + vs.BottomRight.X) / 2, (vs.BottomLeft.Y + vs.BottomRight.Y) / 2);

            // Each depth is the distance from a chord midpoint to the element at index 49 of that
            // side's point list, so both lists need at least 50 points. For example, b2T at
            // (0,100) and that point at (0,112) give dr = 12.
            double dr = (b2T - vs.BottomRightToBottomLeft[49]).Length;
            double dt = (t2B - vs.TopLeftToTopRight[49]).Length;

            // The height is the distance between the two chord midpoints plus the bottom depth dr.
            // The top depth dt is not added.
            OuterRectHeight = (b2T - t2B).Length + dr;
            UpdateRenderRoi(vs.TopLeft, vs.TopRight, vs.BottomLeft, vs.BottomRight, dt, dr);
        }


        protected override void OnUpdate(bool viewPortChanged)
        {
            if ((ViewPort.Physical == null) || (ViewPort.Physical is EmptyPhysicalCoordinate))
            {
                return;
            }

            var rb = Adorner.Components.GetBoundaryGenerator<IRoiBoundaryGenerator>();
            // If the generator returns a different boundary type, Data keeps its previous value,
            // and OnRenderRoiDataUpdated below still runs on that old value.
            var boundary = rb.Generate(ViewPort, Adorner) as VirtualConvexRoiBoundary;
            if (boundary != null)
            {
                Data = new VirtualSector(boundary.TopLeft, boundary.TopRight, boundary.BottomLeft, boundary.BottomRight,boundary.TopLeftToTopRight,boundary.BottmRightToBottomLeft);
                RaisePropertyChanged(() => Data);
            }

            OnRenderRoiDataUpdated(null, null);
        }
    }
}
