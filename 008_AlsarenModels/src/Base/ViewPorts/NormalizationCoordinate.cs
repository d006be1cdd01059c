/*
 * Converts points between coordinates normalized to the whole visual (0 to 1 on each axis) and
 * coordinates normalized to one visual area's Region. Download asks the layout for the area's
 * Region and for an ExtendedRegion around it, and rebuilds four matrices only when either
 * rectangle changed. Convert maps a visual point to a fraction of ExtendedRegion and then to a
 * fraction of Region; ConvertBack applies the inverse matrices in reverse order. Until the first
 * build with a non-empty Region, every matrix is the default Matrix, which is the identity, so
 * both conversions return their input.
 */
using System;
using System.Windows;
using System.Windows.Media;
using Alsaren.DataManager.Process.Layout;
using Alsaren.Infrastructure.Enums;
using Alsaren.Models.Base.VisualAreas;

namespace Alsaren.Models.Base.ViewPorts
{
    public class NormalizationCoordinate
    {
        //自适应坐标转化
        private Matrix _regionToExtendedRegionConvert;
        private Matrix _regionToExtendedRegionConvertBack;
        //归一化坐标转化
        private Matrix _visualToExtendedRegionConvert;
        private Matrix _visualToExtendedRegionConvertBack;

        public Rect ExtendedRegion { get; private set; }

        /// <summary>
        /// Returns true only when either rectangle changed, which is also the only time the
        /// matrices are rebuilt.
        /// </summary>
        public bool Download(IVisualArea area)
        {
            var res = GetViewPortRegions(area);
            if (Region != res[0] || ExtendedRegion != res[1])
            {
                Region = res[0];
                ExtendedRegion = res[1];
                BuildConvertMatrix();
                return true;
            }
            return false;
        }

        private void BuildConvertMatrix()
        {
            // A Region without positive width and height skips the rebuild and leaves the previous
            // matrices in place.
            if (Region.Width > 0 && Region.Height > 0)
            {
                _visualToExtendedRegionConvertBack = GetToNormalizationMatrix(new Rect(0, 0, 1, 1), ExtendedRegion);
                // Matrix is a struct, so this copy is inverted on its own and the Back matrix
                // keeps the forward mapping.
                _visualToExtendedRegionConvert = _visualToExtendedRegionConvertBack;
                _visualToExtendedRegionConvert.Invert();

                _regionToExtendedRegionConvert = GetToNormalizationMatrix(ExtendedRegion, Region);
                _regionToExtendedRegionConvertBack = _regionToExtendedRegionConvert;
                _regionToExtendedRegionConvertBack.Invert();
            }
        }

        /// <summary>
        /// Example: with Region (0,0,1,0.4) and ExtendedRegion (0,0,1,0.5), the visual point
        /// (0.5,0.2) becomes y = 0.2 / 0.5 = 0.4 within ExtendedRegion. That becomes 0.4 * 0.5 /
        /// 0.4 = 0.5 within Region, the same as 0.2 / 0.4.
        /// </summary>
        public Point Convert(Point pointRelativeToVisual)
        {
            return _regionToExtendedRegionConvertBack.Transform(_visualToExtendedRegionConvert.Transform(pointRelativeToVisual));
        }

        public Point ConvertBack(Point pointRelativeToRegion)
        {
            return _visualToExtendedRegionConvertBack.Transform(_regionToExtendedRegionConvert.Transform(pointRelativeToRegion));
        }

        public Matrix GetRegionToExtendedRegionConvertMatrix()
        {
            return _regionToExtendedRegionConvert;
        }

        public Matrix GetExtendedRegionToRegionConvertMatrix()
        {
            return _regionToExtendedRegionConvertBack;
        }

        public Rect Region { get; private set; }

        /// <summary>
        /// The B area pairs with the right time-motion area when the mode's visual has Doppler, and
        /// with the left one otherwise.
        /// </summary>
        private VisualAreaTypeEnum GetSpecificTimeMotionAreaType(IVisualArea area)
        {
            if (area.Mode != null && area.Mode.Visual.Doppler != null)
            {
                return VisualAreaTypeEnum.TimeMotionRight;
            }
            return VisualAreaTypeEnum.TimeMotionLeft;
        }

        /// <summary>
        /// rect[0] is the area's Region from the layout and rect[1] is its ExtendedRegion. Display
        /// modes and area types not handled below leave rect[1] at default(Rect). When the image's
        /// layout schema supplies a customizing delegate, that delegate has the last word over both
        /// rectangles.
        /// </summary>
        private Rect[] GetViewPortRegions(IVisualArea area)
        {
            var layoutItem = area.OriginalVisual.LayoutSection;
            var rect = new Rect[2];
            var curDisplayMode = area.OriginalVisual.DisplayMode;
            rect[0] = LayoutConfiguration.Instance.GetRect(layoutItem, area.VisualAreaType, curDisplayMode);

            switch (curDisplayMode)
            {
                case DisplayModeEnum.B:
                case DisplayModeEnum.Two_HalfLeft:
                case DisplayModeEnum.Two_HalfRight:
                    // An area with no layout rectangle gets no extension; otherwise it extends
                    // over the whole visual.
                    if (rect[0] == default(Rect))
                    {
                        rect[1] = default(Rect);
                    }
                    else
                    {
                        rect[1] = new Rect(0, 0, 1, 1);
                    }
                    break;
                case DisplayModeEnum.BM:
                case DisplayModeEnum.Two_MoreTopLessBottom:
                case DisplayModeEnum.Two_LessTopMoreBottom:
                    {
                        switch (area.VisualAreaType)
                        {
                            case VisualAreaTypeEnum.BTop:
                            case VisualAreaTypeEnum.BBottom:
                                var vaType = GetSpecificTimeMotionAreaType(area);
                                var mode = LayoutConfiguration.Instance.GetRect(layoutItem, vaType, curDisplayMode);
                                // The B area extends down to the midpoint of the gap between its
                                // bottom and the top of the time-motion area. For example, a B
                                // bottom of 0.6 and a time-motion top of 0.64 give a height of
                                // 0.62.
                                rect[1] = new Rect(0, 0, 1, (rect[0].Bottom+mode.Top)/2);
                                break;
                            case VisualAreaTypeEnum.FreeMTop:
                            case VisualAreaTypeEnum.TimeMotionRight:
                            case VisualAreaTypeEnum.TimeMotionLeft:
                            case VisualAreaTypeEnum.FreeMBottom:
                                var b = LayoutConfiguration.Instance.GetRect(layoutItem, VisualAreaTypeEnum.BTop, curDisplayMode);
                                // The time-motion area starts at that same midpoint, taken from
                                // the BTop rectangle, and runs to the bottom edge.
                                var y = (b.Bottom + rect[0].Top) / 2;
                                rect[1] = new Rect(0, y, 1, 1- y);
                                break;
                        }
                        break;
                    }
                case DisplayModeEnum.Four_TopThird:
                case DisplayModeEnum.Four_MoreSideTopLeftVice:
                    {
                        switch (area.VisualAreaType)
                        {
                            case VisualAreaTypeEnum.BTop:
                            case VisualAreaTypeEnum.BBottom:
                                var vaType = GetSpecificTimeMotionAreaType(area);
                                var mode = LayoutConfiguration.Instance.GetRect(layoutItem, vaType, curDisplayMode);
                                // Side-by-side layouts split the same way along x: the B area
                                // extends right to the midpoint between its right edge and the
                                // time-motion area's left edge.
                                var x = (rect[0].Right + mode.Left) / 2;
                                rect[1] = new Rect(0, 0, x,1);
                                break;
                            case VisualAreaTypeEnum.FreeMTop:
                            case VisualAreaTypeEnum.TimeMotionRight:
                            case VisualAreaTypeEnum.TimeMotionLeft:
                            case VisualAreaTypeEnum.FreeMBottom:
                                var b = LayoutConfiguration.Instance.GetRect(layoutItem, VisualAreaTypeEnum.BTop, curDisplayMode);
                                var left = (b.Right + rect[0].Left) / 2;
                                rect[1] = new Rect( left, 0,  1-left,1);
                                break;
                        }
                        break;
                    }
            }

            var image = area.OriginalVisual.Manager.ScanImage;
            var extended = image.LayoutSchema.GetCustomizeVisualAreaRegions(area.OriginalVisual);
            if (extended != null)
            {
                rect = extended(area, rect);
            }
            return rect;
        }

        /// <summary>
        /// Builds a matrix that maps a point given as a fraction of region to a fraction of
        /// normalization. The translation followed by the scale gives x' = (x * region.Width +
        /// region.X - normalization.X) / normalization.Width, and likewise for y. With
        /// normalization (0,0,1,1), this places region fractions in visual coordinates.
        /// </summary>
        private static Matrix GetToNormalizationMatrix(Rect normalization, Rect region)
        {
            var matrix = new Matrix();

            double xTranslate = (region.X - normalization.X) / region.Width;
            double yTranslate = (region.Y - normalization.Y) / region.Height;
            matrix.Translate(xTranslate, yTranslate);

            matrix.Scale(region.Width / normalization.Width, region.Height / normalization.Height);
            return matrix;
        }
    }
}
