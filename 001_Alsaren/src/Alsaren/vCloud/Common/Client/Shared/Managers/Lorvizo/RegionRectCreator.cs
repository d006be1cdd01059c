/*
 * Turns a requested screen rectangle into a RegionRect for the tissue area of an image's first
 * visual. Both the requested size and the tissue region size are cut down to the share of the
 * display that the visual's display mode gives that area. The viewport matching the display mode
 * is taken from the table that LayoutInitialize loads. It is passed on with the unit values and
 * the rectangle's top-left corner.
 */
using System.Drawing;
using System.Linq;
using Alsaren.vCloud.Common.Client.Shared.Managers.Lorvizo.Measure;
using Alsaren.vCloud.Common.Vid2;
using Alsaren.vCloud.Common.Vid2.Visuals;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Lorvizo
{
    internal class RegionRectCreator
    {
        /// <summary>
        /// Returns null when the first visual is not a 2D visual or has no Tissue (main) area.
        /// </summary>
        public static RegionRect CreateRegionRect(AlsarenImage alsarenImage, Rectangle rectangle)
        {
            // 获得一个Visual
            var alsarenVisual = alsarenImage.Visuals.FirstOrDefault();

            // null检查
            var alsaren2DVisual = alsarenVisual as Alsaren2DVisual;
            if (alsaren2DVisual == null)
                return null;

            // 请求显示区域
            foreach (var keyValuePair in alsaren2DVisual.LogicalCoordinates)
            {
                // Only the Tissue entry is used. If LogicalCoordinates has none, the loop ends and
                // null is returned.
                if (keyValuePair.Key == AlsarenVisualAreaType.Tissue)
                {
                    var xUnit = keyValuePair.Value.XUnit;
                    var yUnit = keyValuePair.Value.YUnit;

                    // 请求区域算法, 解决 1/3+2/3 的占有问题(根据不同的DisplayMode) 
                    var region = keyValuePair.Value.Region;
                    // 请求的区域矩形大小
                    var originalWidth = rectangle.Width;
                    // The requested sizes are ints and are divided with integer arithmetic, while
                    // the region sizes are doubles.
                    var originalHeight = rectangle.Height;
                    // 原始的区域矩形大小，也就是整个Image的大小
                    double regionWidth = region.Width;
                    double regionHeight = region.Height;
                    switch (alsaren2DVisual.DisplayMode)
                    {
                        case AlsarenDisplayMode.UpDown13B:
                            originalHeight = originalHeight/3;
                            regionHeight = regionHeight/3;
                            break;
                        case AlsarenDisplayMode.UpDown23B:
                            // Integer division happens before the multiply: a height of 100
                            // becomes 100/3=33 and then 66, while a region height of 600.0 becomes
                            // 400.0.
                            originalHeight = originalHeight/3*2;
                            regionHeight = regionHeight/3*2;
                            break;
                        case AlsarenDisplayMode.UpDownHalfHalf:
                            originalHeight = originalHeight/2;
                            regionHeight = regionHeight/2;
                            break;
                        case AlsarenDisplayMode.SideBySideHalfHalf:
                            originalWidth = originalWidth/2;
                            regionWidth = regionWidth/2;
                            break;
                        case AlsarenDisplayMode.SideBySide14BOther:
                            // The requested width is scaled to two thirds, 300 becoming 200, and
                            // the region width is scaled to two thirds as well.
                            originalWidth = originalWidth/3*2;
                            regionWidth = regionWidth/3*2;
                            break;
                        case AlsarenDisplayMode.FullOther:
                            // FullOther sets the requested size to zero but leaves the region size
                            // whole. Modes not listed here keep both sizes unchanged.
                            originalWidth = 0;
                            originalHeight = 0;
                            break;
                    }

                    // The layouts resource must define a "B" layout under
                    // "Alsaren_View_AreaLayouts", or this lookup throws.
                    var layoutViewPorts =
                        LayoutInitialize.Instance.GetViewPorts("Alsaren_View_AreaLayouts", "B");
                    // First throws InvalidOperationException when no viewport in the B list has
                    // this display mode.
                    var usableLayout =
                        layoutViewPorts.First(m => m.DisplayMode == alsaren2DVisual.DisplayMode);

                    return new RegionRect(usableLayout, regionHeight, regionWidth, xUnit,
                        yUnit, rectangle.Top, rectangle.Left, originalWidth, originalHeight);
                }
            }

            return null;
        }
    }
}
