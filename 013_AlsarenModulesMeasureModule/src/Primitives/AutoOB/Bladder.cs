/*
 * Bladder measurement item that takes all of its behaviour from MultiMethodItem; this class adds
 * only the check that the meta's base type is Bladder.
 */
using System;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Enums;
using Alsaren.Models.AdditionalFeatures.AutoMeasure;
using Alsaren.Modules.MeasureModule.Calculators;
using Alsaren.Modules.MeasureModule.Formulas;
using Alsaren.Modules.MeasureModule.Items;
using Alsaren.Modules.MeasureModule.ItemMetas;
using Alsaren.Modules.MeasureModule.Results;
using Alsaren.Modules.RenderModule;

namespace Alsaren.Modules.MeasureModule.Primitives.AutoOB
{
	class Bladder : MultiMethodItem
	{
		internal Bladder (ItemMeta meta, IMeasureItem parent = null)
			: base (meta, parent)
		{
			if (meta == null ||
			    meta.BaseType != MeasureTypes.Bladder) {
				throw new ArgumentException ();
			}
		}

		/// <summary>
		/// Validates before construction, so a wrong meta is rejected before the base constructor
		/// sees it. The constructor repeats the check only after base initialization.
		/// </summary>
		public static Bladder Create(ItemMeta meta, IMeasureItem parent)
		{
			if (meta == null ||
			    meta.BaseType != MeasureTypes.Bladder) {
				throw new ArgumentException ();
			}
			return new Bladder (meta, parent);
		}
	}
}
