/*
 * Fills a convex TV tissue coordinate from the tissue data stored with the active image. Download
 * finds the active visual through the probe manager service and maps its area letter to the visual
 * with the same letter in the area's mode image. It then copies that visual's tissue physical
 * parameters into this object, and its logical region, flips and a freshly built boundary into the
 * caller's logical coordinate. If any link in that chain is missing or of another type, both
 * objects keep their previous values.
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
    public class LorvizoConvexTVTissuePhysicalCoordinate : ConvexTVTissuePhysicalCoordinate
    {
        /// <summary>
        /// Passes the Lorvizo factory instance to the base class, as every Lorvizo coordinate class
        /// here does.
        /// </summary>
        public LorvizoConvexTVTissuePhysicalCoordinate()
            : base(LorvizoPhysicalCoordinateFactory.Instance)
        {

        }

        public override bool Download(IVisualArea area, ILogicalCoordinate logicalCoordinate)
        {
            // The update lock covers the whole copy, and the using block releases it even if a
            // step throws.
            using (LockOnUpdating())
            {
                ILorvizoMode mode = area.Mode as ILorvizoMode;
                if (mode != null)
                {
                    IVisual visual = ServiceManager.Instance.GetService<IProbeManager>().ScanImage.ActiveVisual;
                    // A is only a fallback for an AreaIndicator outside A to D; when there is no
                    // active visual, nothing below runs at all.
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

                        // Takes the first visual with the matching indicator. A visual that is not
                        // an Alsaren2DVisual becomes null here, and the copy is skipped.
                        var fullVisual = mode.Image.Visuals.FirstOrDefault(x => x.Indicator == activeIndicator) as Alsaren2DVisual;
                        // Both dictionaries must hold a Tissue entry, so the indexers below cannot
                        // throw for a missing key.
                        if (fullVisual != null && fullVisual.PhysicalCoordinates.ContainsKey(AlsarenVisualAreaType.Tissue) && fullVisual.LogicalCoordinates.ContainsKey(AlsarenVisualAreaType.Tissue))
                        {
                            AlsarenConvexTVTissuePhysicalCoordinate physical = fullVisual.PhysicalCoordinates[AlsarenVisualAreaType.Tissue] as AlsarenConvexTVTissuePhysicalCoordinate;
                            AlsarenLogicalCoordinate logical = fullVisual.LogicalCoordinates[AlsarenVisualAreaType.Tissue];
                            if (physical != null)
                            {
                                // Unlike the plain convex class, OriginalRocx and
                                // OriginalZeroRadius are copied as well.
                                this.ZeroRadius = physical.ZeroRadius;
                                this.DepthStart = physical.DepthStart;
                                this.DepthEnd = physical.DepthEnd;
                                this.BeamPosition = physical.BeamPosition;
                                this.Width = physical.Width;
                                this.OriginalRocx = physical.OriginalRocx;
                                this.OriginalZeroRadius = physical.OriginalZeroRadius;

                                AlsarenRect rect = logical.Region;
                                logicalCoordinate.Region = new RectRegion(rect.Left, rect.Top, rect.Width, rect.Height);
                                logicalCoordinate.IsFlipHorizontal = logical.IsFlipHorizontal;
                                logicalCoordinate.IsFlipVertical = logical.IsFlipVertical;
                                // Runs last, after all of this object's fields have been updated.
                                logicalCoordinate.ImageBoundary = GenerateImageBoundary();
                            }
                        }
                    }
                }
            }
            // Returns true in every case, even when nothing was copied, so the result cannot tell
            // a caller whether an update happened.
            return true;
        }
    }
}
