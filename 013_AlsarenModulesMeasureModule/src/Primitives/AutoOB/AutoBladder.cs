/*
 * Automatic bladder volume measurement. The item owns two child rectangles, Image1 and Image2,
 * both marked as image selectors. Its calculator runs the visual's AutoBladderFunction while a
 * rectangle is being completed and turns the straight lines it returns into L for Image1, or W and
 * H for Image2. Once both rectangles are finished, it computes a volume in ml from L, W, H and a
 * coefficient. Items must come from Create, because only Create attaches the calculator.
 */
using System;
using System.Collections.Generic;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Enums;
using Alsaren.Models.AdditionalFeatures.AutoMeasure;
using Alsaren.Models.Base;
using Alsaren.Modules.MeasureModule.Calculators;
using Alsaren.Modules.MeasureModule.Formulas;
using Alsaren.Modules.MeasureModule.Items;
using Alsaren.Modules.MeasureModule.ItemMetas;
using Alsaren.Modules.MeasureModule.Results;
using Alsaren.Modules.RenderModule;
using Alsaren.Models.Base.ViewPorts;
using Alsaren.DataManager.Infrastructure;

namespace Alsaren.Modules.MeasureModule.Primitives.AutoOB
{
	class AutoBladder : ProtocolItem
	{
		internal static readonly string Image1Key = "Image1";
		internal static readonly string Image2Key = "Image2";
		public static readonly string LineLKey = "L";
		public static readonly string LineWKey = "W";
		public static readonly string LineHKey = "H";

		public Rect Image1 {
			get;
			private set;
		}

		public Rect Image2 {
			get;
			private set;
		}

		public double Coefficient { get; private set; }

		/// <summary>
		/// The IsImageSelector argument is added to both child metas before the rectangles are
		/// created from them. A missing or unparsable coefficient leaves Coefficient at 0, and the
		/// calculator then falls back to the default. For example, "1,000.5" parses as 1000.5 under
		/// the invariant culture with AllowThousands.
		/// </summary>
		public AutoBladder(ItemMeta meta, IMeasureItem parent = null)
			: base(meta, false,parent)
		{
			meta.ChildItems [Image1Key].Args.Add (new MeasureParam ("IsImageSelector", "true", 
				DefinitionPriorityEnum.Root));
			meta.ChildItems [Image2Key].Args.Add (new MeasureParam ("IsImageSelector", "true", 
				DefinitionPriorityEnum.Root));
			Image1 = meta.ChildItems [Image1Key].CreateItem(this) as Rect;
			Image2 = meta.ChildItems [Image2Key].CreateItem(this) as Rect;
			ChildItems.Add (Image1);
			ChildItems.Add (Image2);
			if (meta.Args.ContainsKey (MeasureParam.CoefficientKey)) {
				double coefficient = 0.0;
				if (double.TryParse (meta.Args [MeasureParam.CoefficientKey].Value, System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands, System.Globalization.CultureInfo.InvariantCulture, out coefficient)) {
					Coefficient = coefficient;
				}
			}
		}

		/// <summary>
		/// Rejects a null meta or one of another base type, then attaches AutoBladderCal. An
		/// instance built with the constructor alone has no calculator.
		/// </summary>
		internal static AutoBladder Create(ItemMeta meta, IMeasureItem parent)
		{
			if (meta == null ||
				meta.BaseType != MeasureTypes.AutoBladder) {
				throw new ArgumentException ();
			}
			var bladder = new AutoBladder (meta, parent);
			bladder.Calculator = new AutoBladderCal (bladder);
			return bladder;
		}

		internal sealed class AutoBladderCal : Calculator<AutoBladder>
		{
			public AutoBladderCal(AutoBladder item)
				: base(item)
			{
			}

			public AutoBladderCal()
			{
			}

			protected internal override string[] SupportedOutputKeys {
				get {
					return new [] { "Volume" };
				}
			}

			/// <summary>
			/// Runs in two phases. The first phase is automatic line detection on the current
			/// rectangle. The second is the volume, which is published on every call: NaN until
			/// both rectangles are finished and readable.
			/// </summary>
			protected override void OnCalculate ()
			{
				if (RefItem != null) {
					float v = float.NaN;
					var rect = RefItem.CurrentChildItem as Rect;
					// Detection runs only while the current rectangle's geometry is complete but
					// the rectangle is not yet Finished, so finished rectangles keep their lines.
					if (rect != null && rect.GeoFeature != null && rect.GeoFeature.IsCompleted
					    && rect.State != ItemStates.Finished) {
						var rg = rect.GeoFeature;
						if(rg.HostArea != null && rg.HostArea.OriginalVisual != null)
						{
							var f = rg.HostArea.OriginalVisual.SupportedFunctions.TryGetItem("AutoBladderFunction")
							        as AutoBladderFunction;
							if(f != null)
							{
								// The placement is given the viewport's image boundary corners,
								// not the drawn rectangle's corners.
								var ib = rg.HostArea.ViewPort.ImageBoundary;
								var placement = new AutoMeasurePlacement(rg.HostArea,RecordParams.autoob_placement,
									new System.Windows.Point[]{ib.TopLeft, ib.BottomRight});
								var result = f.Calculate(placement);
								// With no usable result, the volume is published as NaN (v is
								// still unset) and the method returns before the volume step.
								if(result == null || result.Values == null ||
								   result.Geometries == null)
								{
									if(RefItem.Feature != null)
									RefItem.Feature.UpdateValue(PrimaryOutput,
										RoundValue(v), Unit.ml, true);
									return;
								}
								var items = new List<float>();
								var lines = new List<GeometryFeature>();
								foreach(var geometry in result.Geometries)
								{
									try {
										// Only straight lines count. Image1 keeps just its first
										// line, keyed L. Image2 keys its first line W and its
										// second H. A third Image2 line is still added with an
										// empty key, but only items[0] and items[1] are read
										// below.
										if(geometry.GeometryType != AutoMeasureGeometryType.StraightLine)
											continue;
										var key = "";
										
										if(rect == RefItem.Image1 && items.Count == 0)
											key = LineLKey;
										else if(rect == RefItem.Image2 &&
										        items.Count == 0)
											key = LineWKey;
										else if(rect == RefItem.Image2 &&
										        items.Count == 1)
											key = LineHKey;
										
										if(rect == RefItem.Image1 && items.Count == 0 ||
										   rect == RefItem.Image2)
										{
											var l = new StraightLineFeature(geometry.Points[0],
												geometry.Points[1], rg.Creator, rg.XUnit, rg.YUnit,key);
											lines.Add(l);
											items.Add((float)l.Length);
										}
									} catch(System.Exception ex) {
										Logger.ForceWriteLine("Faild create geometry.ex:{0}", ex);
									}
								}
								// The child features are replaced even when no line qualified,
								// which clears lines from an earlier pass.
								rg.UpdateChildFeatures(lines);
								if(items.Count >= 1)
								{
									if(rect == RefItem.Image1)
									{
										rg.UpdateValue(LineLKey,LineLKey, items[0], rg.XUnit);
									}
									else {
										rg.UpdateValue(LineWKey,LineWKey, items[0], rg.XUnit);
										// Image2 needs two lines; with only one, H is not
										// updated.
										if(items.Count >= 2)
											rg.UpdateValue(LineHKey,LineHKey, items[1], rg.XUnit);
									}
								}
							}
						}
					}
					// The volume needs both rectangles finished with features. A missing L, W or H
					// key, or a value that is not a FloatValue, throws, is caught, and yields NaN.
					if (RefItem.Image1.State == ItemStates.Finished && 
					    RefItem.Image1.Feature != null &&
					    RefItem.Image2.State == ItemStates.Finished &&
					    RefItem.Image2.Feature != null) {
						try {
							float l = (RefItem.Image1.Feature.Values[LineLKey] as FloatValue).Value;
							float w = (RefItem.Image2.Feature.Values[LineWKey] as FloatValue).Value;
							float h = (RefItem.Image2.Feature.Values[LineHKey] as FloatValue).Value;
							var c = GeneralFormulas.VolumeCofficient;
							// A positive Coefficient from the meta overrides
							// GeneralFormulas.VolumeCofficient. A value of 0 means none was given.
							if (RefItem != null && RefItem.Coefficient > 0) {
								c = RefItem.Coefficient;
							}
							v = RoundValue (GeneralFormulas.Volume(l, w, h,c),
								GetResultDigits(PrimaryOutput));
						} catch (Exception) {
							v = float.NaN;
						}
					}
					if (RefItem.Feature != null) {
						RefItem.Feature.UpdateValue (PrimaryOutput, RoundValue (v), Unit.ml, true);
					}
				}
			}
		}
	}
}
