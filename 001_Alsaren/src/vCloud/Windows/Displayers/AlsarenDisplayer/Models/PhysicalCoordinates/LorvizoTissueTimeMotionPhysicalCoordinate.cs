/*
 * Fills a tissue time-motion physical coordinate from the Lorvizo image, following the same route
 * as the linear TView coordinate. Under the update lock, it maps the active visual's area
 * indicator to the Alsaren one and finds the matching 2D image visual. It then requires both
 * time-motion coordinates to exist before copying depth start, depth end and sweep speed. The
 * logical region is built from those three values rather than copied from the image; only the
 * vertical flip and Y unit come from the image's logical coordinate.
 */
using System.Linq;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Enums;
using Alsaren.Models.Base;
using Alsaren.Models.Base.ViewPorts;
using Alsaren.Models.Base.VisualAreas;
using Alsaren.Models.SpecificImpl.PhysicalCoordinates;
using vCloud.Windows.Displayers.AlsarenDisplayer.Models.Modes;
using Alsaren.Models.Base.Visuals;
using Alsaren.vCloud.Common.Vid2.Visuals;

namespace vCloud.Windows.Displayers.AlsarenDisplayer.Models.PhysicalCoordinates
{
    public class LorvizoTissueTimeMotionPhysicalCoordinate : TissueTimeMotionPhysicalCoordiante
    {
        public LorvizoTissueTimeMotionPhysicalCoordinate() : base(LorvizoPhysicalCoordinateFactory.Instance)
        {

        }

        public override bool Download(IVisualArea area, ILogicalCoordinate logicalCoordinate)
        {
            using (LockOnUpdating())
            {
                var mode = area.Mode as ILorvizoMode;
                if (mode != null)
                {
                    var activeVisual = ServiceManager.Instance.GetService<IProbeManager>().ScanImage.ActiveVisual;
                    // A is kept for any area indicator other than A, B, C or D.
                    var activeIndicator = AlsarenVisualIndicator.A;
                    if (activeVisual != null)
                    {
                        switch (activeVisual.AreaIndicator)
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

                        var to2D = mode.Image.Visuals.FirstOrDefault(x => x.Indicator == activeIndicator) as Alsaren2DVisual;
                        if (to2D != null
                            && to2D.PhysicalCoordinates.ContainsKey(AlsarenVisualAreaType.TissueTimeMotion)
                            && to2D.LogicalCoordinates.ContainsKey(AlsarenVisualAreaType.TissueTimeMotion))
                        {
                            var physicalCoordinate = to2D.PhysicalCoordinates[AlsarenVisualAreaType.TissueTimeMotion] as AlsarenTissueTimeMotionPhysicalCoordinate;
                            var originalLogicalCoordinate = to2D.LogicalCoordinates[AlsarenVisualAreaType.TissueTimeMotion];

                            // If the physical coordinate is not the Alsaren time-motion type,
                            // nothing is copied and the caller's logical coordinate is left
                            // unchanged.
                            if (physicalCoordinate != null)
                            {
                                DepthStart = physicalCoordinate.DepthStart;
                                DepthEnd = physicalCoordinate.DepthEnd;
                                SweepSpeed = physicalCoordinate.SweepSpeed;

                                // X runs from -SweepSpeed to 0 and Y over the depth range. For
                                // example, sweep speed 4 with depths 10 to 50 gives left -4, top
                                // 10, width 4 and height 40.
                                logicalCoordinate.Region = new RectRegion(-SweepSpeed, DepthStart, SweepSpeed, DepthEnd - DepthStart);
                                logicalCoordinate.IsFlipVertical = originalLogicalCoordinate.IsFlipVertical;
                                // The horizontal flip is not copied here, unlike in the linear
                                // TView coordinate.
                                logicalCoordinate.YUnit = (Unit)originalLogicalCoordinate.YUnit;
                            }
                        }
                    }
                }
            }

            // Returns true on every path, whether or not anything was copied.
            return true;
        }
    }
}
