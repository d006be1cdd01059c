/*
 * CFVP multi-method item. Its constructor rejects a null meta or a wrong base type, but only after
 * MultiMethodItem's constructor has already run.
 */
using System;
using Alsaren.Modules.MeasureModule.Items;
using Alsaren.Modules.MeasureModule.ItemMetas;

namespace Alsaren.Modules.MeasureModule.Primitives.CFVelocityProfile
{
	class CFVP : MultiMethodItem
	{
		public CFVP (ItemMeta meta, IMeasureItem parent = null)
			: base (meta, parent)
		{
			if (meta == null ||
			    meta.BaseType != MeasureTypes.CFVP) {
				throw new ArgumentException ();
			}
		}

		internal static CFVP Create(ItemMeta meta, IMeasureItem parent)
		{
			return new CFVP (meta, parent);
		}
	}
}
