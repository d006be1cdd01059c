/*
 * Works out, for one visual area, two rectangles given as fractions of the visual. Region is the
 * area's layout rectangle, snapped to whole pixels. ExtendedRegion is the area's share of the
 * visual, reaching to the midpoint of the gap to its neighbouring area. Download recomputes both
 * from the layout configuration, display mode and area type; when either rectangle changed, it
 * rebuilds two matrix pairs, one between the visual's unit square and ExtendedRegion and one
 * between ExtendedRegion and Region. Convert and ConvertBack chain these pairs to map points
 * between visual-relative and region-relative fractions. The matrices are only meaningful after a
 * Download that produced a Region of positive size.
 */
using Alsaren.DataManager.Infrastructure;
using Alsaren.DataManager.Process.Layout;
using Alsaren.DataTypes;
using Alsaren.Enums;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.DataTypes;
using Alsaren.Infrastructure.Enums;
using Alsaren.Models.Base.Adorners;
using Alsaren.Models.Base.Visuals;
using Alsaren.Utilities;
using vector2 = Alsaren.DataTypes.DPoint;
using point = Alsaren.DataTypes.DPoint;
using AlgoMatrix = Alsaren.DataTypes.DMatrix;
using AlgoRect = Alsaren.DataTypes.DRect;
using Alsaren.Models.Base.VisualAreas;
using System;

namespace Alsaren.Models.Base.ViewPorts
{
    public class NormalizationCoordinate
    {
        private AlgoMatrix _regionToExtendedRegionConvert;

        private AlgoMatrix _regionToExtendedRegionConvertBack;

        private AlgoMatrix _visualToExtendedRegionConvert;

        private AlgoMatrix _visualToExtendedRegionConvertBack;

        /// <summary>
        ///     Retrieve the extended region.
        /// </summary>
        public AlgoRect ExtendedRegion { get; private set; }

        /// <summary>
        ///     Retrieve the corresponding region based on the normalizationed image.
        /// </summary>
        public AlgoRect Region { get; private set; }

        private static bool? _canEcgAttachToTissue;
        /// <summary>
        /// Both configuration flags must be true. The value is read once and kept in the static
        /// field from then on.
        /// </summary>
        public static bool CanEcgAttachToTissue
        {
            get
            {
                if (!_canEcgAttachToTissue.HasValue)
                {
                    _canEcgAttachToTissue = ResourceManager.GetValue("EcgTrace", "CanAttachToTissue", false)
                                         && ResourceManager.GetValue("EcgTrace", "EcgWorksOnTissueUpdating", false);
                } 
                return _canEcgAttachToTissue.Value;
            }
        }

        /// <summary>
        ///     Download schema.
        /// </summary>
        public bool Download(IVisualArea area)
        {
            // Index 0 is Region and index 1 is ExtendedRegion.
            AlgoRect[] areaRegion = GetViewPortRegions(area);
            // Returns true, and rebuilds the matrices, only when a rectangle changed. A first call
            // that yields empty rectangles equal to the defaults returns false.
            if (Region != areaRegion[0] || ExtendedRegion != areaRegion[1])
            {
                Region = areaRegion[0];
                ExtendedRegion = areaRegion[1];
                BuildConvertMatrix();
                return true;
            }
            return false;
        }

        private void BuildConvertMatrix()
        {
            // A zero-size Region would divide by zero in GetToNormalizationMatrix. In that case
            // the matrices keep their previous values.
            if (Region.Width > 0 && Region.Height > 0)
            {
                // Maps a fraction of ExtendedRegion to a fraction of the whole visual; its
                // inverse, on the next lines, maps the other way.
                _visualToExtendedRegionConvertBack = GetToNormalizationMatrix(new AlgoRect(0, 0, 1, 1), ExtendedRegion);
                _visualToExtendedRegionConvert = _visualToExtendedRegionConvertBack;
                _visualToExtendedRegionConvert.Invert();

                // Maps a fraction of Region to a fraction of ExtendedRegion; its inverse maps the
                // other way.
                _regionToExtendedRegionConvert = GetToNormalizationMatrix(ExtendedRegion, Region);
                _regionToExtendedRegionConvertBack = _regionToExtendedRegionConvert;
                _regionToExtendedRegionConvertBack.Invert();
            }
        }

        /// <summary>
        ///     convert point relative to visual to point relative to view port.
        /// </summary>
        /// <param name="pointRelativeToVisual"></param>
        /// <returns></returns>
        public point Convert(point pointRelativeToVisual)
        {
            // Goes from visual to ExtendedRegion, then from ExtendedRegion to Region. For example,
            // with ExtendedRegion (0,0,1,1) and Region (0.25,0,0.5,1), visual x 0.25 becomes
            // region x 0 and 0.75 becomes 1.
            return _regionToExtendedRegionConvertBack.Transform(_visualToExtendedRegionConvert.Transform(pointRelativeToVisual));
        }

        /// <summary>
        ///     convert point relative to view port to point relative to visual.
        /// </summary>
        /// <param name="pointRelativeToRegion"></param>
        /// <returns></returns>
        public point ConvertBack(point pointRelativeToRegion)
        {
            return _visualToExtendedRegionConvertBack.Transform(_regionToExtendedRegionConvert.Transform(pointRelativeToRegion));
        }

        /// <summary>
        /// Maps Region fractions to ExtendedRegion fractions.
        /// </summary>
        public AlgoMatrix GetRegionToExtendedRegionConvertMatrix()
        {
            return _regionToExtendedRegionConvert;
        }

        public AlgoMatrix GetExtendedRegionToRegionConvertMatrix()
        {
            return _regionToExtendedRegionConvertBack;
        }
        private VisualAreaTypeEnum GetSpecificTimeMotionAreaType(IVisualArea area)
        {
            // The Doppler time-motion type is chosen when the mode's visual has a Doppler, and the
            // tissue time-motion type otherwise.
            return area.Mode != null && (area.Mode.Visual.Doppler != null) ? VisualAreaTypeEnum.DopplerTimeMotion : VisualAreaTypeEnum.TissueTimeMotion;
        }

        /// <summary>
        ///     Retrieve regions of the view port.
        /// </summary>
        /// <param name="area"></param>
        /// <returns>
        ///     region&extendedRegion
        /// </returns>
        private AlgoRect[] GetViewPortRegions(IVisualArea area)
        {
            LayoutSections layout = area.OriginalVisual.LayoutSection;
            AlgoRect[] rs = new AlgoRect[2];
            DisplayModeEnum displayMode = area.OriginalVisual.DisplayMode;
            var visualAreaType = area.VisualAreaType;
            // OldNew ECG mode ModeAdorner's AreaType is ECG, but original area is tissueArea
            var isOldEcg = visualAreaType == VisualAreaTypeEnum.Ecg
                            && CanEcgAttachToTissue
                            && area.Mode != null
                            && area.Mode.Visual != null
                            && area.Mode.Visual.State == VisualStates.TissueUpdating
                            &&(displayMode == DisplayModeEnum.Dual|| displayMode== DisplayModeEnum.AssociateDual);
            // In this case the ECG area is laid out as the tissue area, so it gets the tissue
            // rectangle and the tissue extension below.
            if (isOldEcg)
                visualAreaType = VisualAreaTypeEnum.Tissue;

            AlgoRect regionRect = LayoutConfiguration.Instance.GetRect(layout, visualAreaType, displayMode);
            rs[0] = regionRect;
            // Display modes and area types not listed leave rs[1] as the default AlgoRect.
            switch (displayMode)
            {
                case DisplayModeEnum.Freeze:
                case DisplayModeEnum.RFFreeze:
                case DisplayModeEnum.RF2B4IFreeze:
                    // In freeze modes the whole visual is the extended region. An empty layout
                    // rectangle gives two empty rectangles, so BuildConvertMatrix is skipped.
                    if (rs[0] == new AlgoRect())
                        rs[1] = new AlgoRect();
                    else
                        rs[1] = new AlgoRect(0, 0, 1, 1);
                    break;
                case DisplayModeEnum.Single:
                case DisplayModeEnum.RFSingle:
                case DisplayModeEnum.RF2B4ISingle:
                    switch (visualAreaType)
                    {
                        case VisualAreaTypeEnum.Tissue:
                        case VisualAreaTypeEnum.Doppler:
                            var timeMotionType = GetSpecificTimeMotionAreaType(area);
                            var timeMotionRect = LayoutConfiguration.Instance.GetRect(layout, timeMotionType, displayMode);
                            // In single modes the areas are stacked. Tissue or Doppler extends
                            // from the top to the midpoint between its bottom and the time-motion
                            // top; for example, 0.6 and 0.64 give a height of 0.62.
                            rs[1] = new AlgoRect(
                                0,
                                0,
                                1,
                                (rs[0].Bottom + timeMotionRect.Top) / 2);
                            break;
                        case VisualAreaTypeEnum.TimeMotion:
                        case VisualAreaTypeEnum.DopplerTimeMotion:
                        case VisualAreaTypeEnum.TissueTimeMotion:
                            var tissueRect = LayoutConfiguration.Instance.GetRect(layout, VisualAreaTypeEnum.Tissue, displayMode);
                            // Time-motion starts at the same midpoint and runs to the bottom. For
                            // example, a tissue bottom of 0.6 and a top of 0.64 give the rectangle
                            // (0, 0.62, 1, 0.38).
                            var offset = (tissueRect.Bottom + rs[0].Top) / 2;
                            rs[1] = new AlgoRect(0, offset, 1, 1 - offset);
                            break;
                        case VisualAreaTypeEnum.Ecg:
                            rs[1] = new AlgoRect(0, 0, 1, 1);
                            break;
                    }
                    break;
                case DisplayModeEnum.Dual:
                case DisplayModeEnum.AssociateDual:
                    switch (visualAreaType)
                    {
                        case VisualAreaTypeEnum.Tissue:
                        case VisualAreaTypeEnum.Doppler:
                            var timeMotionType = GetSpecificTimeMotionAreaType(area);
                            var timeMotionRect = LayoutConfiguration.Instance.GetRect(layout, timeMotionType, displayMode);
                            // In dual modes the areas sit side by side. The split is the midpoint
                            // between the tissue right edge and the time-motion left edge; for
                            // example, 0.48 and 0.52 give (0, 0, 0.5, 1).
                            var offset = (rs[0].Right + timeMotionRect.Left) / 2;
                            rs[1] = new AlgoRect(0, 0, offset, 1);
                            break;
                        case VisualAreaTypeEnum.TimeMotion:
                        case VisualAreaTypeEnum.DopplerTimeMotion:
                        case VisualAreaTypeEnum.TissueTimeMotion:
                        case VisualAreaTypeEnum.Ecg:
                            var rect = LayoutConfiguration.Instance.GetRect(layout, VisualAreaTypeEnum.Tissue, displayMode);
                            // Time-motion and ECG areas run from the same split to the right edge.
                            offset = (rect.Right + rs[0].Left) / 2;
                            rs[1] = new AlgoRect(offset, 0, 1 - offset, 1);
                            break;
                    }
                    break;
            }
            // Only Region is snapped to pixels; ExtendedRegion is left as computed.
            CorrectViewPortRegions(area, rs);
            var schema = area.OriginalVisual.Manager.ScanImage.LayoutSchema;
            Func<IVisualArea, AlgoRect[], AlgoRect[]> customizeAreaAction = schema.GetCustomizeVisualAreaRegions(area.OriginalVisual);
            var hasCusAction = customizeAreaAction != null;
            if (hasCusAction)
            {
                // The layout schema may replace both rectangles. Download reads indexes 0 and 1 of
                // the result, so the function must return at least two elements.
                rs = customizeAreaAction(area, rs);
            }
            return rs;
        }

        /// <summary>
        /// Reset ViewPort' region while the cut frame fit the rotation mode.
        /// </summary>
        /// <param name="area"></param>
        /// <param name="regions"></param>
        private void CorrectViewPortRegions(IVisualArea area, AlgoRect[] regions)
        {
            try
            {
                // The cut frame is the visual's region, and its size is used here as pixel counts.
                var cutFrame = area.OriginalVisual.Region;
                double width = cutFrame.Right - cutFrame.Left;
                double height = cutFrame.Bottom - cutFrame.Top;
                // Cut frames under 20 in both width and height are left unsnapped.
                if (width < 20 && height < 20)
                    return;
                var sourceRegion = regions[0];
                // The int casts truncate toward zero. For example, with a width of 800, a Left of
                // 0.1234 gives 98.72, which becomes 98.
                var cutRegion = new IntRect
                                {
                                    Left = (int)(sourceRegion.Left * width),
                                    Right = (int)(sourceRegion.Right * width),
                                    Top = (int)(sourceRegion.Top * height),
                                    Bottom = (int)(sourceRegion.Bottom * height)
                                };
                // The edges go back to fractions that fall on whole pixels; 98 / 800 gives a left
                // of 0.1225.
                var fixLeft = cutRegion.Left / width;
                var fixTop = cutRegion.Top / height;
                var width1 = cutRegion.Right / width - fixLeft;
                var height1 = cutRegion.Bottom / height - fixTop;
                regions[0] = new AlgoRect(fixLeft, fixTop, width1, height1);
            }
            catch (Exception ex)
            {
                // On failure, regions[0] keeps its unsnapped value.
                Logger.WriteLineError("Failed correct ViewPort region.ex:{0}", ex);
            }
        }
        
        private static AlgoMatrix GetToNormalizationMatrix(AlgoRect normalization, AlgoRect region)
        {
            AlgoMatrix m;
            // The translation is scaled by the region's size. For example, normalization (0,0,1,1)
            // and region (0.25,0,0.5,1) give transx 0.5 and an x scale of 0.5, so x maps to (x +
            // 0.5) * 0.5 and the region's 0..1 lands on 0.25..0.75.
            var transx = (region.X - normalization.X) / region.Width;
            var transy = (region.Y - normalization.Y) / region.Height;
            m = new AlgoMatrix();
            m.Translate(transx, transy);
            m.Scale(region.Width / normalization.Width, region.Height / normalization.Height);

            return m;
        }
    }
}
