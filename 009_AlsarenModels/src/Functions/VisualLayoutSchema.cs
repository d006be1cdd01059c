/*
 * Computes the pixel size of one visual for the current display format and screen state.
 * UpdateLayout picks one sizing path in priority order: infinite full screen, normal full screen,
 * an active time-motion view, then the normal layout. It always returns an empty margin. All sizes
 * start from ILayoutSchema dimensions taken from the visual's scan image. The single-image paths
 * can further rescale them from the tissue depth or scan max width, and the dual path without time
 * motion passes through the optional CompactLayoutTune. Formats other than single and dual make
 * both full-screen paths throw NotSupportedException.
 */
using System.Collections.Generic;
using System.Linq;
using Alsaren.DataManager.Infrastructure;
using Alsaren.Enums;
using Alsaren.Infrastructure.DataTypes;
using Alsaren.Infrastructure.Enums;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Functions;
using Alsaren.Models.Base.Modes;
using Alsaren.Models.Base.Parameters;
using Alsaren.Models.Base.Utilities;
using Alsaren.Models.Base.Visuals;

namespace Alsaren.Models.Functions
{

    public class VisualLayoutSchema : IVisualLayoutSchema, IWidget
    {
        /// <summary>
        /// Values of the time-motion layout parameter compared in GetTimeMotionSize. The two
        /// side-by-side values give a wide, short area, and the two full values give the minimum
        /// area.
        /// </summary>
        private const string PwOnly = "FullOther";
        private const string TissueOnly = "FullTissue";
        private const string Horiz12B = "SideBySideHalfHalf";
        private const string Horiz14B = "SideBySide14BOther";




        protected ILayoutSchema Schema { get; private set; }
        protected IVisual Visual { get; private set; }

        /// <summary>
        /// Set from outside; while it is null, dual images keep their plain half-width size.
        /// </summary>
        internal CompactLayoutTune LayoutTune { get; set; }

        #region ctor

        private Dictionary<MultiDisplayFormatEnum, IntSize> _tissueOnlyVisualSizes;
        private Dictionary<MultiDisplayFormatEnum, IntSize> _withTimeMotionVisualSizes;

        public VisualLayoutSchema(IVisual visual)
        {
            if (visual == null) throw new System.ArgumentNullException("visual");

            Visual = visual;
            // Read once here and reused by every sizing method.
            Schema = Visual.Manager.ScanImage.LayoutSchema;
        }

        #endregion

        #region Layout methods

        public virtual VisualLayout UpdateLayout()
        {
            IntSize size;
            Int32Thickness margin = Int32Thickness.Empty;

            // The format comes from Schema.Layout, while the time-motion path additionally checks
            // the scan image's own DisplayFormat.
            MultiDisplayFormatEnum displayFormat = Schema.Layout;

            // Full-screen states take precedence over time motion, so a time-motion view in full
            // screen still gets the full-screen size.
            if (Schema.FullScreenFunction.Status == FullscreenStatus.Infinity)
            {
                size = GetMaxFullScreenSize(displayFormat);
            }
            else if (Schema.FullScreenFunction.Status == FullscreenStatus.Full)
            {
                size = GetFullScreenSize(displayFormat);
            }
            else if (Visual.TimeMotion != null)
            {
                size = GetTimeMotionSize(displayFormat);
            }
            else
            {
                size = GetNormalSize(displayFormat);
            }

            return new VisualLayout(size, margin);
        }

        //极限全屏布局
        private IntSize GetMaxFullScreenSize(MultiDisplayFormatEnum displayFormat) {
            // Uses the whole main monitor. Example: a 1920 x 1080 monitor in dual gives 960 x
            // 1080, or 1080 x 960 with the scan image rotated by 90 or 270 degrees.
            IntSize result = new IntSize(Schema.MainMonitorWidth, Schema.MainMonitorHeight);

            switch (displayFormat)
            {
                case MultiDisplayFormatEnum.Single:
                    break;
                case MultiDisplayFormatEnum.Dual:
                    result = new IntSize(result.Width / 2, result.Height);
                    break;
                default:
                    throw new System.NotSupportedException("Visual layout is not defined.");
            }

            // Rotation swaps width and height after the per-format split, so the halving always
            // applies to the monitor width.
            if (Schema.IsScanImageRotate90Or270())
            {
                result = new IntSize(result.Height, result.Width);
            }

            return result;
        }

		public IntSize GetFullScreenSize(MultiDisplayFormatEnum displayFormat) {
			// Same as the maximum full screen, but leaves room for the left column's minimum width
			// and caps the height at MaxImageHeight.
			IntSize result = new IntSize(Schema.MainMonitorWidth - Schema.LeftColumnMinWidth,
								Schema.MaxImageHeight);

			switch (displayFormat)
			{
				case MultiDisplayFormatEnum.Single:
					break;
				case MultiDisplayFormatEnum.Dual:
					result = new IntSize(result.Width / 2, result.Height);
					break;
				default:
					throw new System.NotSupportedException("Visual layout is not defined.");
			}

			if (Schema.IsScanImageRotate90Or270())
			{
				result = new IntSize(result.Height, result.Width);
			}

			return result;

		}

		private IntSize GetTimeMotionSize(MultiDisplayFormatEnum displayFormat) {
			// The format-based size is the fallback kept for dual and triplex; only a
			// single-format scan image gets the time-motion layout rules below.
			IntSize result = GetVisualSize(displayFormat, true);

			if (Visual.Manager.ScanImage.DisplayFormat == MultiDisplayFormatEnum.Single)
			{
				// Parameter key precedence: the multi-angle key when multi-angle is on and the key
				// exists; otherwise the horizontal key for a horizontally shown multi-gate
				// Doppler; otherwise the plain video layout key.
				RecordParams vTimeLayout = RecordParams.VideoLayout;
				var multiAngle = Visual.TimeMotion as IMultiAngleM;
				if (multiAngle != null && multiAngle.Function.MamOn && multiAngle.Parameters.ContainsKey(RecordParams.VideoLayoutCnf))
				{
					vTimeLayout = RecordParams.VideoLayoutCnf;
				}
				else
				{
					var multiGateShow = Visual.TimeMotion as IMultiGateDoppler;
					if (multiGateShow != null && multiGateShow.IsHorizontalDisplay)
					{
						vTimeLayout = RecordParams.VideoLayoutHorizontal;
					}
				}

				string timeLayout = Visual.TimeMotion.Parameters.GetItem<StringParameter>(vTimeLayout).Value;

				//横向分割
				if (timeLayout == Horiz12B || timeLayout == Horiz14B)
				{
					result = new IntSize(Schema.MaxImageWidth - Schema.RightColumnMaxWidthHorizontalLayout,
										Schema.MinImageHeight);
				}
				//竖向分割
				else if (timeLayout == PwOnly || timeLayout == TissueOnly)
				{
					result = new IntSize(Schema.MinImageWidth, Schema.MinImageHeight);
				}
				else
				{
					// Any other layout value gets a middle-height area. As in GetNormalSingleSize,
					// that area is rescaled from the depth for a linear probe, or from the scan
					// max width otherwise, when those parameters exist.
					result = new IntSize(Schema.MinImageWidth, Schema.MiddleImageHeight);

					IMode tissue = Visual.Tissue;
					if (tissue != null && tissue.Parameters != null && Visual.Probe != null)
					{
						if (Visual.Probe.ProbePhysical == ProbePhysicalEnum.Linear)
						{
							var depth = tissue.Parameters.TryGetItem(RecordParams.Depth) as FloatParameter;
							if (depth != null)
							{
								// The depth value is multiplied by 100 before being passed to the
								// schema.
								result = Schema.GetDepthRelatedVisualSize(depth.Value * 100f, result, Visual.Probe, true, true);
							}
						}
						else
						{
							var scanMaxWidth = tissue.Parameters.TryGetItem(RecordParams.ScanMaxWidth) as FloatParameter;
							if (scanMaxWidth != null)
							{
								result = Schema.GetScanMaxWidthRelatedVisualSize(scanMaxWidth.Value, result, Visual.Probe);
							}
						}
					}
				}
			}

			return result;
		}

		public IntSize GetNormalSize(MultiDisplayFormatEnum displayFormat)
        {
            // The single format has its own probe-dependent sizing; the other formats go through
            // the shared table in GetVisualSize without time motion.
            if (displayFormat == MultiDisplayFormatEnum.Single)
            {
                return GetNormalSingleSize();
            }
            else
            {
                return GetVisualSize(displayFormat, false);
            }
        }

		private IntSize GetNormalSingleSize() {
			// Starts from the minimum area, and returns it unchanged when the tissue, its
			// parameters, the probe or the needed parameter is missing.
			IntSize result = new IntSize(Schema.MinImageWidth, Schema.MinImageHeight);

			IMode tissue = Visual.Tissue;
			if (tissue != null && tissue.Parameters != null && Visual.Probe != null)
			{
				if (Visual.Probe.ProbePhysical == ProbePhysicalEnum.Linear)
				{
					var depth = tissue.Parameters.TryGetItem(RecordParams.Depth) as FloatParameter;
					if (depth != null)
					{
						return Schema.GetDepthRelatedVisualSize(depth.Value * 100f, result, Visual.Probe, true, true);
					}
				}
				else
				{
					var scanMaxWidth = tissue.Parameters.TryGetItem(RecordParams.ScanMaxWidth) as FloatParameter;
					if (scanMaxWidth != null)
					{
						return Schema.GetScanMaxWidthRelatedVisualSize(scanMaxWidth.Value, result, Visual.Probe);
					}
				}
			}
			return result;

		}


		/// <summary>
		/// withTimeMotion selects the middle image height instead of the minimum height for the
		/// single and dual formats.
		/// </summary>
		private IntSize GetVisualSize(MultiDisplayFormatEnum displayFormat, bool withTimeMotion) {
			IntSize result;
			switch (displayFormat)
			{

				case MultiDisplayFormatEnum.Single:
					result = withTimeMotion ? new IntSize(Schema.MinImageWidth, Schema.MiddleImageHeight)
												: new IntSize(Schema.MinImageWidth, Schema.MinImageHeight);
					break;

				case MultiDisplayFormatEnum.Dual:
					if (withTimeMotion)
					{
						result = new IntSize(Schema.DualImageWidth / 2, Schema.MiddleImageHeight);
					}
					else
					{
						// Only this case is passed to the fine tuner, which may narrow the width
						// but never widens it.
						result = new IntSize(Schema.DualImageWidth / 2, Schema.MinImageHeight);
						if (LayoutTune != null)
						{
							result = LayoutTune.DualImageLayoutFineTuning(result);
						}
					}
					break;

				case MultiDisplayFormatEnum.Triplex:
					// Triplex uses a quarter of the maximum image area: half the width and half
					// the height.
					result = new IntSize(Schema.MaxImageWidth / 2, Schema.MaxImageHeight / 2);
					break;

				default:
					// Unknown formats get a default IntSize.
					result = new IntSize();
					break;
			}
			
			return result;
		}

        #endregion

        /// <summary>
        /// Accepts any widget.
        /// </summary>
        public bool Match(IWidget widget)
        {
            return true;
        }
    }

}
