/*
 * Computes the pixel size a visual should occupy in the scan image's layout and returns it with an
 * empty margin. The constructor captures the visual and the layout schema of its manager's scan
 * image, and UpdateLayout then chooses a size in order of precedence: full screen first, then
 * whether the visual has a time-motion part, then the plain tissue case. GetVisualSize supplies
 * the format-based default sizes that the time-motion and multi-format branches start from. For a
 * linear probe with a readable end depth, the schema's depth-related size replaces the default.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Alsaren.Infrastructure.DataTypes;
using Alsaren.Infrastructure.Enums;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Modes;
using Alsaren.Models.Base.Parameters;
using Alsaren.Models.Base.Visuals;
using Alsaren.Models.Base.Utilities;
using Alsaren.DataManager.Infrastructure;

namespace Alsaren.Models.Functions
{
    public class VisualLayoutSchema : IVisualLayoutSchema
    {
        /// <summary>
        /// Captured once in the constructor, so this instance keeps using that schema object even
        /// if the scan image's LayoutSchema property later returns a different one.
        /// </summary>
        protected ILayoutSchema Schema
        {
            get;
            private set;
        }
        protected IVisual Visual
        {
            get;
            private set;
        }
        public VisualLayoutSchema(IVisual visual)
        {
            // The check must come before the assignments, because the schema lookup below
            // dereferences visual.Manager.ScanImage.
            if (visual == null) throw new ArgumentNullException("visual");
            Visual = visual;
            Schema = Visual.Manager.ScanImage.LayoutSchema;
        }

        #region For Donor
        /// <summary>
        /// UpdateLayout compares these names against the time-motion SplitLayout parameter:
        /// Horiz14B and Horiz12B give maximum width by minimum height, while PwOnly and TissueOnly
        /// give minimum width by minimum height.
        /// </summary>
        private const string PwOnly = "FullOther";
        private const string TissueOnly = "FullTissue";
        private const string Horiz12B = "SideBySideHalfHalf";
        private const string Horiz14B = "SideBySide14BOther";
        #endregion

        private Dictionary<MultiDisplayFormatEnum, Int32Size> _tissueOnlyVisualSizes;
        private Dictionary<MultiDisplayFormatEnum, Int32Size> _withTimeMotionVisualSizes;

        /// <summary>
        /// Full screen takes the main monitor width minus the left column's minimum width, by the
        /// maximum image height. For example, a 1920 monitor and a 320 left column give 1600 wide,
        /// or 800 in Dual.
        /// </summary>
        public virtual VisualLayout UpdateLayout()
        {
            Int32Size size;
            // Only the size varies between branches; the margin stays empty in every case.
            var margin = Int32Thickness.Empty;
            var displayFormat = Schema.Layout;
            if (Schema.FullScreenFunction.FullScreen)
            {
                size = new Int32Size(Schema.MainMonitorWidth - Schema.LeftColumnMinWidth, Schema.MaxImageHeight);
                if (displayFormat == MultiDisplayFormatEnum.Dual)
                {
                    size = new Int32Size(size.Width / 2, size.Height);
                }
                else if (displayFormat != MultiDisplayFormatEnum.Single)
                {
                    // Full screen defines sizes for Single and Dual only, so Quad or any other
                    // format ends here.
                    throw new NotSupportedException("Visual layout is not defined.");
                }
            }
            else if (Visual.TimeMotion != null)
            {
                // The starting size comes from the schema's Layout, but the split-layout override
                // below checks the scan image's own DisplayFormat, which is a separate value.
                size = GetVisualSize(displayFormat, true);
                if (Visual.Manager.ScanImage.DisplayFormat == MultiDisplayFormatEnum.Single)
                {
                    var configName = Visual.TimeMotion.Parameters.GetItem<StringParameter>(RecordParams.SplitLayout).Value;
                    #region For Donor
                    if (configName == Horiz14B || configName == Horiz12B)
                    {
                        size = new Int32Size(Schema.MaxImageWidth, Schema.MinImageHeight);
                    }
                    else if (configName == PwOnly || configName == TissueOnly)
                    {
                        size = new Int32Size(Schema.MinImageWidth, Schema.MinImageHeight);
                    }
                    #endregion
                    else
                    {
                        // Any other split-layout name gets the same size as GetVisualSize's Single
                        // time-motion case, unless a linear probe supplies a depth.
                        size = new Int32Size(Schema.MinImageWidth, Schema.MiddleImageHeight);
                        var tissue = Visual.Tissue;
                        if (tissue != null && tissue.Parameters != null && Visual.Probe != null)
                        {
                            if (Visual.Probe.ProbePhysical == ProbePhysicalEnum.Linear)
                            {
                                var depth = tissue.Parameters.TryGetItem(RecordParams.ImageEndDepth) as FloatParameter;
                                if (depth != null)
                                {
                                    // The end depth is scaled by 100 before it is passed, the same
                                    // factor the physical coordinates apply to scan depths; true
                                    // marks the time-motion case.
                                    size = Schema.GetDepthRelatedLinearVisualSize(depth.Value * 100, true, Visual.Probe);
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // Without time motion, Single starts at minimum width by minimum height and may be
                // replaced by a depth-related size, while other formats take GetVisualSize's
                // sizes.
                if (displayFormat == MultiDisplayFormatEnum.Single)
                {
                    size = new Int32Size(Schema.MinImageWidth, Schema.MinImageHeight);
                    var tissue = Visual.Tissue;
                    if (tissue != null && tissue.Parameters != null && Visual.Probe != null)
                    {
                        if (Visual.Probe.ProbePhysical == ProbePhysicalEnum.Linear)
                        {
                            var depth = tissue.Parameters.TryGetItem(RecordParams.ImageEndDepth) as FloatParameter;
                            if (depth != null)
                            {
                                size = Schema.GetDepthRelatedLinearVisualSize(depth.Value * 100, false, Visual.Probe);
                            }
                        }
                    }
                }
                else
                {
                    size = GetVisualSize(displayFormat, false);
                }
            }

            return new VisualLayout(size, margin);
        }

        /// <summary>
        /// Single and Dual use the middle height with time motion and the minimum height without
        /// it, and Dual uses half of DualImageWidth. Quad ignores withTimeMotion and takes a
        /// quarter of the maximum area; for example, 1200 by 900 gives 600 by 450. Any other format
        /// returns default(Int32Size).
        /// </summary>
        private Int32Size GetVisualSize(MultiDisplayFormatEnum displayFormat, bool withTimeMotion)
        {
            switch (displayFormat)
            {
                case MultiDisplayFormatEnum.Single:
                    return withTimeMotion ? new Int32Size(Schema.MinImageWidth, Schema.MiddleImageHeight) : new Int32Size(Schema.MinImageWidth, Schema.MinImageHeight);


                case MultiDisplayFormatEnum.Dual:
                    return withTimeMotion ? new Int32Size(Schema.DualImageWidth / 2, Schema.MiddleImageHeight) : new Int32Size(Schema.DualImageWidth / 2, Schema.MinImageHeight);



                case MultiDisplayFormatEnum.Quad:
                    return new Int32Size(Schema.MaxImageWidth / 2, Schema.MaxImageHeight / 2);



                default:
                    return default(Int32Size);
            }
        }

        /// <summary>
        /// Accepts every widget.
        /// </summary>
        public bool Match(IWidget widget)
        {
            return true;
        }
    }
}
