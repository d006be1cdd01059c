/*
 * Decides when a dual-screen compact image needs its width trimmed, and computes that width. The
 * constructor subscribes to two events only for an IVrdVisual that has VRD access: the schema's
 * compact-layout change and the primary viewport's physical-coordinate change. Those handlers, and
 * OnVisualTransaction for unfrozen visuals, raise UpdateLayoutRequest whenever NeedFineTuning
 * holds. The layout owner then calls DualImageLayoutFineTuning with its default half-width size,
 * and the method picks a sizing routine by the viewport's physical coordinate type. Only the
 * linear branch can change the size; the other branches return the input as is.
 */
using System;
using Alsaren.Enums;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.DataTypes;
using Alsaren.Infrastructure.Enums;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Modes;
using Alsaren.Models.Base.Visuals;
using Alsaren.Models.SpecificImpl.PhysicalCoordinates;
using Alsaren.Models.TView;

namespace Alsaren.Models.Functions
{
	/// <summary>
	/// 紧凑模式布局精细调整类
	/// </summary>
	internal class CompactLayoutTune
	{
		internal event EventHandler UpdateLayoutRequest;
		/// <summary>
		/// Slack added to the maximum compact depth, so a depth equal to that maximum still
		/// qualifies despite floating-point rounding.
		/// </summary>
		private const double DepthTolerance = 1E-05;
		private readonly ILayoutSchema _schema;
		private readonly IVisual _visual;
		private readonly IVrdDirectAccess _vrdAccess;
		/// <summary>
		/// Depth limit for linear trimming, read from the MainWindowLayout resource with 0.07 as
		/// the default. It is set only when the event subscriptions are made, and otherwise stays
		/// 0.
		/// </summary>
		private readonly double _maxLinearCompactDepth;
		public CompactLayoutTune(ILayoutSchema schema, IVisual visual, IVrdDirectAccess vrdAccess)
		{
			if (schema == null) throw new ArgumentNullException("schema");
			if (visual == null) throw new ArgumentNullException("visual");
			_schema = schema;
			_visual = visual;
			_vrdAccess = vrdAccess;
			if (_visual is IVrdVisual && vrdAccess != null)
			{
				_maxLinearCompactDepth = ResourceManager.GetValue<double>("MainWindowLayout", "MaxLinearCompactDepth", 0.07);
				//为什么需要？一方面是布局要根据深度和对应比例尺确定，另一方面宽行模式调整最大视野膨胀，存在条件：（1）layout调整；（2）深度或增益变化；
				_schema.IsCompactImageLayoutChanged += OnSchemaIsCompactImageLayoutChanged;
				_visual.PrimaryTissueArea.ViewPort.PhysicalCoordinateChanged += OnViewPortPhysicalCoordinateChanged;
			}
		}

		/// <summary>
		/// True only when there is no time-motion view, the primary tissue area is visible,
		/// compactLayout is set, the scan image shows two images, and a ZoomFunction exists that is
		/// not running. A missing zoom function yields false.
		/// </summary>
		private bool NeedFineTuning(bool compactLayout)
		{
			bool result = _visual.TimeMotion == null && _visual.PrimaryTissueArea.IsVisible
				&& compactLayout && _visual.Manager.ScanImage.DisplayFormat == MultiDisplayFormatEnum.Dual;
			if (result)
			{
				var zoomFunc = _visual.SupportedFunctions.TryGetItem("ZoomFunction") as Base.Functions.IZoomFunction;//判断是否放大
				if (zoomFunc != null) return !zoomFunc.Running;
			}
			return false;
		}

		private void OnViewPortPhysicalCoordinateChanged(object sender, EventArgs e)
		{
			bool needTune = NeedFineTuning(_schema.CompactImageLayout);
			if (needTune)
			{
				FireUpdateLayoutRequest();
			}
		}

		private void OnSchemaIsCompactImageLayoutChanged(object sender, EventArgs e)
		{
			// Evaluated as if the layout were compact, so a request is raised both when compact
			// layout is switched on and when it is switched off, letting the untuned size be
			// recomputed too.
			bool needTune = NeedFineTuning(true);
			if (needTune)
			{
				FireUpdateLayoutRequest();
			}
		}

		public IntSize DualImageLayoutFineTuning(IntSize originalSize)
		{
			IntSize result = originalSize;
			bool needTune = NeedFineTuning(_schema.CompactImageLayout);
			if (needTune)
			{
				if (_visual.PrimaryTissueArea.ViewPort.Physical is LinearTissuePhysicalCoordinate)
				{
					result = GetCompactLinearDualImageSize(_visual.Tissue, originalSize);
				}
				else if (_visual.PrimaryTissueArea.ViewPort.Physical is LinearTVTissuePhysicalCoordinate)
				{
					result = GetCompactLinearTViewDualImageSize(_visual.Tissue, originalSize);
				}
				else
				{
					result = GetCompactConvexDualImageSize(_visual.Tissue, originalSize);
				}
			}
			return result;
		}

		private IntSize GetCompactLinearDualImageSize(IMode tissue, IntSize originalSize)
		{
			IntSize result = originalSize;
			try
			{
				if (_vrdAccess != null)
				{
					// Trims only for a positive depth that is not above the configured maximum;
					// deeper images keep the full half-width.
					double currentDepth = _vrdAccess.GetCurrentDepth(tissue);
					if (currentDepth > 0 && currentDepth <= _maxLinearCompactDepth + DepthTolerance)
					{
						double probeWidth = _vrdAccess.GetLinearProbeWidth(tissue);
						if (probeWidth > 0)
						{
							// Width is chosen so that width over height equals probe width over
							// depth. Example: height 600, probe width 0.04 and depth 0.05 give
							// 480, so an original width of 640 becomes 480 x 600; a result of 700
							// would be rejected because it would widen the image.
							double w = originalSize.Height * probeWidth / currentDepth;
							int newWidth = (int)Math.Floor(w);
							if (newWidth > 0 && newWidth < result.Width)
							{
								result = new IntSize(newWidth, originalSize.Height);
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				// Any failure from the VRD queries is logged, and the untouched size is returned.
				Logger.WriteLineError("{0}", ex);
				result = originalSize;
			}

			return result;
		}

		private IntSize GetCompactLinearTViewDualImageSize(IMode tissue, IntSize originalSize)
		{
			return GetCompactConvexDualImageSize(tissue, originalSize);
		}

		private IntSize GetCompactConvexDualImageSize(IMode tissue, IntSize originalSize)
		{
			IntSize result = originalSize;
			return result;
		}

		internal void OnVisualTransaction()
		{
			if ((!_visual.IsFreezed) && NeedFineTuning(_schema.CompactImageLayout))
			{
				FireUpdateLayoutRequest();
			}
		}

		private void FireUpdateLayoutRequest()
		{
			// Copying the delegate first stops a handler removed between the null check and the
			// call from causing a null invocation.
			EventHandler handler = UpdateLayoutRequest;
			if (handler != null)
			{
				handler(this, EventArgs.Empty);
			}
		}
	}
}
