/*
 * Loads a convex tissue coordinate from the tissue data stored with the active image's visual.
 * Download resolves the active visual from the probe manager service and selects the visual with
 * the same area letter in the area's mode image. If that visual carries tissue physical and
 * logical entries of the expected types, it copies zero radius, depth range, beam position and
 * width into this object. It then puts the region, flips and a generated boundary into the
 * caller's logical coordinate. Unlike the TV variant, it leaves OriginalRocx and
 * OriginalZeroRadius untouched.
 */
using System.Linq;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Enums;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Modes;
using Alsaren.Models.Base.ViewPorts;
using Alsaren.Models.Base.Visuals;
using Alsaren.Models.Base.VisualAreas;
using Alsaren.Models.SpecificImpl.PhysicalCoordinates;
using Alsaren.vCloud.Common.Vid2.Visuals;
using vCloud.Windows.Displayers.AlsarenDisplayer.Models.Modes;

namespace vCloud.Windows.Displayers.AlsarenDisplayer.Models.PhysicalCoordinates
{
    public class LorvizoConvexTissuePhysicalCoordinate : ConvexTissuePhysicalCoordinate
    {
        public LorvizoConvexTissuePhysicalCoordinate()
            : base(LorvizoPhysicalCoordinateFactory.Instance)
        {

        }

        public override bool Download(IVisualArea area, ILogicalCoordinate logicalCoordinate)
        {
            // The lock is held for the whole update and released by the using block even on an
            // exception.
            using (LockOnUpdating())
            {
                ILorvizoMode mode = area.Mode as ILorvizoMode;
                if (mode != null)
                {
                    IVisual visual = ServiceManager.Instance.GetService<IProbeManager>().ScanImage.ActiveVisual;
                    // A survives only when AreaIndicator is none of A to D; with no active visual,
                    // the lookup below is skipped entirely.
                    AlsarenVisualIndicator activeIndicator = AlsarenVisualIndicator.A;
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

                        // A matching visual that is not an Alsaren2DVisual yields null, which
                        // leaves everything unchanged.
                        var fullVisual = mode.Image.Visuals.FirstOrDefault(x => x.Indicator == activeIndicator) as Alsaren2DVisual;
                        if (fullVisual != null && fullVisual.PhysicalCoordinates.ContainsKey(AlsarenVisualAreaType.Tissue) && fullVisual.LogicalCoordinates.ContainsKey(AlsarenVisualAreaType.Tissue))
                        {
                            // An entry of any other coordinate class gives null here, so nothing
                            // is copied and the caller's coordinate is not touched.
                            AlsarenConvexTissuePhysicalCoordinate physical = fullVisual.PhysicalCoordinates[AlsarenVisualAreaType.Tissue] as AlsarenConvexTissuePhysicalCoordinate;
                            AlsarenLogicalCoordinate logical = fullVisual.LogicalCoordinates[AlsarenVisualAreaType.Tissue];
                            if (physical != null)
                            {
                                ZeroRadius = physical.ZeroRadius;
                                this.DepthStart = physical.DepthStart;
                                this.DepthEnd = physical.DepthEnd;
                                this.BeamPosition = physical.BeamPosition;
                                this.Width = physical.Width;

                                AlsarenRect rect = logical.Region;
                                // The caller gets a new RectRegion built from the stored rect's
                                // left, top, width and height.
                                logicalCoordinate.Region = new RectRegion(rect.Left, rect.Top, rect.Width, rect.Height);
                                logicalCoordinate.IsFlipHorizontal = logical.IsFlipHorizontal;
                                logicalCoordinate.IsFlipVertical = logical.IsFlipVertical;
                                // Generated only after the five fields above are set.
                                logicalCoordinate.ImageBoundary = GenerateImageBoundary();      
                            }
                        }
                    }
                }
            }
            // True is returned whether or not anything was copied.
            return true;
        }
    }
}
