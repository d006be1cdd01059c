/*
 * Sets up a 3D tissue mode. The constructor adds one LorvizoTissue3DArea for each
 * VisualAreaIndicator value. It also registers a handler with the scan image layout schema that
 * can replace an area's regions with bounds taken from the mode's image. GetVisualAreaRegions maps
 * the area's indicator to the Alsaren one, looks up that area's 3D bounds in the image's first
 * visual, and scales them by image size. When anything along that path is missing, it returns the
 * regions it was given. Dispose unregisters the handler and removes every 3D tissue area from the
 * visual.
 */
using Alsaren.Models.Base.Modes;
using vCloud.Windows.Displayers.AlsarenDisplayer.Models.VisualAreas;
using System;
using System.Linq;
using System.Windows;
using Alsaren.DataTypes;
using Alsaren.Models.Base.Visuals;
using Alsaren.Models.Base.VisualAreas;
using Alsaren.Models.FourDMode;
using Alsaren.vCloud.Common.Vid2.Visuals;

namespace vCloud.Windows.Displayers.AlsarenDisplayer.Models.Modes
{
    public class LorvizoTissue3DMode : LorvizoMode, ITissue, IThreeDBase
    {
        public LorvizoTissue3DMode(string name,IVisual visual, IModeMeta meta) : base(name, visual, meta)
        {
            Visual.Manager.ScanImage.LayoutSchema.RegisterCustomizeVisualAreaRegionsHandler(new IVisual[] { Visual }, GetVisualAreaRegions, true);
            // Enum.GetValues yields each defined indicator, so adding an enum member adds one more
            // area here.
            foreach (VisualAreaIndicator indicator in Enum.GetValues(typeof(VisualAreaIndicator)))
            {
                Visual.VisualAreas.Add(new LorvizoTissue3DArea(visual, indicator));
            }
        }

        /// <summary>
        /// 获取指定VisualArea对象返回的坐标Rect
        /// </summary>
        private DRect[] GetVisualAreaRegions(IVisualArea area, DRect[] original)
        {
            //修正Lorvizo新的3D获取坐标系统，通过VinnoImage格式的3D信息获取，从 AlsarenImage.Visual[0] Alsaren3DVisual 有 3D4D bounds信息
            var rmtArea = area as LorvizoTissue3DArea;
            var rmtMode = area.Mode as ILorvizoMode;
            // Areas that are not 3D tissue areas, or whose mode is not a Lorvizo mode, keep their
            // original regions.
            if (rmtArea != null && rmtMode != null)
            {
                var image = rmtMode.Image;
                var visual = image?.Visuals.FirstOrDefault() as Alsaren3DVisual;
                if (visual != null)
                {
                    // Global is the fallback for any indicator other than A, B, C or ThreeD.
                    var indicator = AlsarenAreaIndicator.Global;
                    switch (rmtArea.Indicator)
                    {
                        case VisualAreaIndicator.A:
                            indicator = AlsarenAreaIndicator.A;
                            break;
                        case VisualAreaIndicator.B:
                            indicator = AlsarenAreaIndicator.B;
                            break;
                        case VisualAreaIndicator.C:
                            indicator = AlsarenAreaIndicator.C;
                            break;
                        case VisualAreaIndicator.ThreeD:
                            indicator = AlsarenAreaIndicator.ThreeD;
                            break;
                    }
                    var old3DBounds = visual.Tissue3DAreas.FirstOrDefault(x => x.Indicator == indicator);
                    if (old3DBounds != null)
                    {
                        // The result is a fraction of the image rather than pixels. For example,
                        // bounds left 200 on an image 800 wide gives 0.25, and a width of 400
                        // gives 0.5.
                        var left = old3DBounds.Bounds.Left / image.Width;
                        var top = old3DBounds.Bounds.Top / image.Height;
                        var width = old3DBounds.Bounds.Width / image.Width;
                        var height = old3DBounds.Bounds.Height / image.Height;
                        var rect = new Rect(left, top, width, height);
                        // Both entries hold the same rect, and the array always has length 2,
                        // whatever the length of original.
                        return new DRect[] { rect, rect };
                    }
                }
            }
            return original;
        }

        /// <inheritdoc />         
        protected override ModeTypeEnum OnGetModeType()
        {
            return ModeTypeEnum.Tissue;
        }

        /// <exclude />
        public override void Dispose()
        {
            // Passing false removes the handler that was registered with true in the constructor.
            Visual.Manager.ScanImage.LayoutSchema.RegisterCustomizeVisualAreaRegionsHandler(new IVisual[] { Visual },GetVisualAreaRegions, false);
            // Walking backwards keeps the remaining indices valid while RemoveAt shifts later
            // entries down.
            for (var index = Visual.VisualAreas.Count - 1; index >= 0; index--)
            {
                var lorvizoSpatiotemporalImageArea = Visual.VisualAreas[index] as LorvizoTissue3DArea;
                if (lorvizoSpatiotemporalImageArea != null)
                {
                    lorvizoSpatiotemporalImageArea.Adorners.Clear();
                    lorvizoSpatiotemporalImageArea.Dispose();
                    Visual.VisualAreas.RemoveAt(index);
                }
            }
        }
    }
}
