/*
 * Loads a Doppler coordinate from the Doppler data stored with the active image's visual. Download
 * follows the same lookup as the tissue classes: it takes the active visual from the probe manager
 * service, then the visual with the same letter in the area's mode image. It reads the Doppler
 * entries and copies sweep speed, baseline and the velocity range into this object. It then builds
 * the caller's logical region from those values rather than from the stored region.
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
    public class LorvizoDopplerPhysicalCoordinate : DopplerPhysicalCoordinate
    {
        public LorvizoDopplerPhysicalCoordinate()
            : base(LorvizoPhysicalCoordinateFactory.Instance)
        {

        }

        public override bool Download(IVisualArea area, ILogicalCoordinate logicalCoordinate)
        {
            using (LockOnUpdating())
            {
                ILorvizoMode mode = area.Mode as ILorvizoMode;
                if (mode != null)
                {
                    IVisual visual = ServiceManager.Instance.GetService<IProbeManager>().ScanImage.ActiveVisual;
                    AlsarenVisualIndicator activeIndicator = AlsarenVisualIndicator.A;
                    if (visual != null)
                    {
                        // Letters A to D map one to one; any other value keeps the A fallback.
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

                        var fullVisual = mode.Image.Visuals.FirstOrDefault(x => x.Indicator == activeIndicator) as Alsaren2DVisual;
                        // Both Doppler entries must exist, or the update is skipped.
                        if (fullVisual != null && fullVisual.PhysicalCoordinates.ContainsKey(AlsarenVisualAreaType.Doppler) && fullVisual.LogicalCoordinates.ContainsKey(AlsarenVisualAreaType.Doppler))
                        {
                            AlsarenDopplerPhysicalCoordinate physical = fullVisual.PhysicalCoordinates[AlsarenVisualAreaType.Doppler] as AlsarenDopplerPhysicalCoordinate;
                            AlsarenLogicalCoordinate logical = fullVisual.LogicalCoordinates[AlsarenVisualAreaType.Doppler];
                            if (physical != null)
                            {
                                this.SweepSpeed = physical.SweepSpeed;
                                this.BaseLine = physical.BaseLine;
                                // The stored Min and Max become VelocityMin and VelocityMax.
                                this.VelocityMin = physical.Min;
                                this.VelocityMax = physical.Max;

                                // The region spans x from -SweepSpeed to 0 and y between
                                // VelocityMax and VelocityMin. For example, SweepSpeed 3, Min -50
                                // and Max 80 give corners (-3, 80) and (0, -50). Because it reads
                                // the fields set just above, it must stay after them.
                                logicalCoordinate.Region = new RectRegion(new System.Windows.Point(-this.SweepSpeed, this.VelocityMax), new System.Windows.Point(0, this.VelocityMin));
                                // Only the vertical flip is copied. The caller's horizontal flip
                                // keeps its prior value, and no image boundary is set here.
                                logicalCoordinate.IsFlipVertical = logical.IsFlipVertical;

                                // The cast converts the stored YUnit to the Unit type used by the
                                // logical coordinate.
                                logicalCoordinate.YUnit = (Unit)logical.YUnit;
                            }
                        }
                    }
                }
            }
            // Always returns true, including when the lookup found nothing.
            return true;
        }
    }
}
