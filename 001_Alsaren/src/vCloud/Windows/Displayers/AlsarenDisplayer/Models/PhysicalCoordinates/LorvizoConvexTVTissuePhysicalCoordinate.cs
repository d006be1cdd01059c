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
    public class LorvizoConvexTVTissuePhysicalCoordinate : ConvexTVTissuePhysicalCoordinate
    {
        public LorvizoConvexTVTissuePhysicalCoordinate()
            : base(LorvizoPhysicalCoordinateFactory.Instance)
        {

        }

        /// <summary>
        /// Works like the convex tissue download. It also copies OriginalRocx and
        /// OriginalZeroRadius, which this TV geometry needs. It returns true even when nothing is
        /// copied.
        /// </summary>
        public override bool Download(IVisualArea area, ILogicalCoordinate logicalCoordinate)
        {
            using (LockOnUpdating())
            {
                ILorvizoMode mode = area.Mode as ILorvizoMode;
                if (mode != null)
                {
                    IVisual visual = ServiceManager.Instance.GetService<IProbeManager>().ScanImage.ActiveVisual;
                    // B is the default when there is no active visual or its area indicator is not
                    // listed.
                    AlsarenVisualIndicator activeIndicator = AlsarenVisualIndicator.B;
                    if (visual != null)
                    {
                        switch (visual.AreaIndicator)
                        {
                            case ReferenceAreaEnum.B_MODE:
                                activeIndicator = AlsarenVisualIndicator.B;
                                break;
                            case ReferenceAreaEnum.M_MODE:
                                activeIndicator = AlsarenVisualIndicator.M;
                                break;
                            case ReferenceAreaEnum.COLOR_MODE:
                                activeIndicator = AlsarenVisualIndicator.Color;
                                break;
                            case ReferenceAreaEnum.DOPPLER_MODE:
                                activeIndicator = AlsarenVisualIndicator.Doppler;
                                break;
                        }

                        var fullVisual = mode.Image.Visuals.FirstOrDefault(x => x.Indicator == activeIndicator) as Alsaren2DVisual;
                        // Both dictionaries must hold a B entry, or nothing is changed.
                        if (fullVisual != null && fullVisual.PhysicalCoordinates.ContainsKey(AlsarenVisualAreaType.B) && fullVisual.LogicalCoordinates.ContainsKey(AlsarenVisualAreaType.B))
                        {
                            AlsarenConvexTVTissuePhysicalCoordinate physical = fullVisual.PhysicalCoordinates[AlsarenVisualAreaType.B] as AlsarenConvexTVTissuePhysicalCoordinate;
                            AlsarenLogicalCoordinate logical = fullVisual.LogicalCoordinates[AlsarenVisualAreaType.B];
                            // A B entry that is not TV convex geometry fails the cast, so the
                            // existing values are kept.
                            if (physical != null)
                            {
                                this.ZeroRadius = physical.ZeroRadius;
                                this.DepthStart = physical.DepthStart;
                                this.DepthEnd = physical.DepthEnd;
                                this.BeamPosition = physical.BeamPosition;
                                this.Width = physical.Width;
                                this.OriginalRocx = physical.OriginalRocx;
                                this.OriginalZeroRadius = physical.OriginalZeroRadius;

                                // The geometry fields, including the Original values, are set
                                // first, because GenerateImageBoundary reads them.
                                AlsarenRect rect = logical.Region;
                                logicalCoordinate.Region = new RectRegion(rect.Left, rect.Top, rect.Width, rect.Height);
                                logicalCoordinate.IsFlipHorizontal = logical.IsFlipHorizontal;
                                logicalCoordinate.IsFlipVertical = logical.IsFlipVertical;
                                logicalCoordinate.ImageBoundary = GenerateImageBoundary();
                            }
                        }
                    }
                }
            }
            return true;
        }
    }
}
