/*
 * Fills a linear TView tissue physical coordinate from the Lorvizo image. Download runs under the
 * base update lock. It takes the active visual from the probe manager's scan image, maps that
 * visual's area indicator A to D onto the Alsaren indicator, and picks the image visual with the
 * same indicator. When that visual has both tissue coordinates and the physical one is a linear
 * TView type, it copies zero radius, depth range, beam position and width into this object. It
 * then copies the region and both flips onto the caller's logical coordinate and regenerates the
 * image boundary.
 */
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Enums;
using Alsaren.Models.Base;
using Alsaren.Models.Base.ViewPorts;
using vCloud.Windows.Displayers.AlsarenDisplayer.Models.Modes;
using Alsaren.Models.Base.VisualAreas;
using Alsaren.Models.TView;
using System.Linq;
using Alsaren.Models.Base.Visuals;
using Alsaren.vCloud.Common.Vid2.Visuals;

namespace vCloud.Windows.Displayers.AlsarenDisplayer.Models.PhysicalCoordinates
{
    public class LorvizoLinearTVTissuePhysicalCoordinate : LinearTVTissuePhysicalCoordinate
    {
        public LorvizoLinearTVTissuePhysicalCoordinate() : base(LorvizoPhysicalCoordinateFactory.Instance)
        {

        }

        public override bool Download(IVisualArea area, ILogicalCoordinate logicalCoordinate)
        {
            using (LockOnUpdating())
            {
                var mode = area.Mode as ILorvizoMode;
                if (mode != null)
                {
                    var visual = ServiceManager.Instance.GetService<IProbeManager>().ScanImage.ActiveVisual;
                    // A is kept for any area indicator other than A, B, C or D.
                    var activeIndicator = AlsarenVisualIndicator.A;
                    if (visual != null)
                    {
                        switch (visual.AreaIndicator)
                        {
                            case ReferenceAreaEnum.A:
                                activeIndicator = AlsarenVisualIndicator.A;
                                break;
                            case ReferenceAreaEnum.B:
                                activeIndicator = AlsarenVisualIndicator.B;
                                break;
                            case ReferenceAreaEnum.C:
                                activeIndicator = AlsarenVisualIndicator.C;
                                break;
                            case ReferenceAreaEnum.D:
                                activeIndicator = AlsarenVisualIndicator.D;
                                break;
                        }
                        // Only an Alsaren2DVisual matches; a visual of another type with the same
                        // indicator gives null and skips the copy.
                        var visualSchema = mode.Image.Visuals.FirstOrDefault(x => x.Indicator == activeIndicator) as Alsaren2DVisual;
                        if (visualSchema != null
                            && visualSchema.PhysicalCoordinates.ContainsKey(AlsarenVisualAreaType.Tissue)
                            && visualSchema.LogicalCoordinates.ContainsKey(AlsarenVisualAreaType.Tissue))
                        {
                            var physicalCoordinate = visualSchema.PhysicalCoordinates[AlsarenVisualAreaType.Tissue] as AlsarenLinearTVTissuePhysicalCoordinate;
                            var originalLogicalCoordinate = visualSchema.LogicalCoordinates[AlsarenVisualAreaType.Tissue];

                            if (physicalCoordinate != null)
                            {
                                ZeroRadius = physicalCoordinate.ZeroRadius;
                                DepthStart = physicalCoordinate.DepthStart;
                                DepthEnd = physicalCoordinate.DepthEnd;
                                BeamPosition = physicalCoordinate.BeamPosition;
                                Width = physicalCoordinate.Width;

                                var logicalRegion = originalLogicalCoordinate.Region;
                                logicalCoordinate.Region = new RectRegion(logicalRegion.Left, logicalRegion.Top, logicalRegion.Width, logicalRegion.Height);
                                logicalCoordinate.IsFlipHorizontal = originalLogicalCoordinate.IsFlipHorizontal;
                                logicalCoordinate.IsFlipVertical = originalLogicalCoordinate.IsFlipVertical;
                                // Called last, after this object's geometry fields and the logical
                                // region have been set.
                                logicalCoordinate.ImageBoundary = GenerateImageBoundary();
                            }
                        }
                    }
                }
            }
            // Returns true on every path, including when nothing matched, so the result does not
            // show whether anything was copied.
            return true;
        }
    }
}
